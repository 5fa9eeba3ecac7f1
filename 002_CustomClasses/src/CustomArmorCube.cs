/*
 * Data-only component describing a custom armor cube, with settings for its meshes, material,
 * collider, mass and sort order. It has no logic, so any code that reads these fields decides how
 * they are applied.
 */
using UnityEngine;

public class CustomArmorCube : MonoBehaviour
{
    public int baseCube;
    public int ID;
    public CubeTypeData cubeData = new CubeTypeData();

    public string uiAtlasName;

    [Header("Material")]
    public CustomArmorMaterial customMaterial;

    public Mesh customModel;
    public float mass;
    public Mesh colliderModel;
    public Vector3 colliderModelRotation;
    public Vector3 cubeDisplayRotation = Vector3.zero;
    public float colliderSizeMult = 1;

    public int sorting;
}
