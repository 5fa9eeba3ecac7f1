/*
 * Data-only component with material settings for a custom armor cube: colors, shininess, textures,
 * a reflection cubemap, flag glow values and a destruction-particle color. Several values are
 * paired with a bool. The main and specular color switches default to on, and the reflect color,
 * shininess and cubemap switches default to off.
 */
using UnityEngine;

public class CustomArmorMaterial : MonoBehaviour
{
    public bool isHoloFlag;
    public Color mainColor;
    public Color specularColor;

    [Header("Reflection")]
    public bool changeReflectColor = false;
    public Color reflectColor;

    [Header("Shininess")]
    public bool changeShininess = false;
    public float shininess = 0.5f;

    [Header("Texture")]
    public Texture2D baseMap;
    public Texture2D normalMap;

    [Header("Reflections")]
    public bool changeReflectionCubeMap = false;
    public Cubemap reflectionCubeMap;

    public float flagPower = 8.2f;
    public float flagStartGlow = 3.785714f;

    [Header("Color")]
    public bool changeMainColor = true;

    [Header("Specular")]
    public bool changeSpecularColor = true;

    [Header("Misc")]
    public bool overrideDestructionParticleColor;
    public Color destructionParticleColor = Color.black;

    public string overrideMaterialName = "";
}
