/*
 * Scrolls a texture on one of the renderer's materials by adding a per-second speed to a stored
 * offset every frame and applying it to the named texture property.
 */
using UnityEngine;

public sealed class UVScrollMaterialOverTime : MonoBehaviour
{
    public Vector2 scrollSpeed = Vector2.zero;
    public string  textureName = "_MainTex";
    
    public int materialIndex = 0;
    
    Vector2 _uvOffset = Vector2.zero;

    void Update()
    {
        _uvOffset += (scrollSpeed * Time.deltaTime);
        if (renderer.enabled && renderer.materials[materialIndex] != null)
        {
            renderer.materials[materialIndex].SetTextureOffset (textureName, _uvOffset);
        }
    }
}
