using UnityEngine;

/// <summary>
/// Scrolls the renderer's main texture along U; scrollAmount 1 is one whole texture width.
/// </summary>
public sealed class TextureScroller : MonoBehaviour
{
    public float scrollAmount;

    Renderer _renderer;

    void Awake()
    {
        _renderer = GetComponent<Renderer>();
    }

    void Update()
    {
        _renderer.material.mainTextureOffset = new Vector2(scrollAmount, 0f);
    }
}
