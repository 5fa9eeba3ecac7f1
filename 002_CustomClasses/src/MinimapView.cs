using System.Collections;
using Svelto.IoC;
using UnityEngine;

/// <summary>
/// Draws the minimap: the level texture and marker sprites placed by normalized map position. It
/// registers itself with the minimap presenter.
/// </summary>
public sealed class MinimapView : MonoBehaviour, IInitialize
{
    public UITexture mapTexture;
    public UIAtlas markerAtlas;

    [Inject(true)]
    internal MinimapPresenter presenter { private get; set; }

    public void OnDependenciesInjected()
    {
        presenter.RegisterView(this);
    }

    internal void SetTexture(Texture texture)
    {
        mapTexture.mainTexture = texture;
    }

    internal UISprite CreateSprite(string spriteObjectName)
    {
        GameObject go = new GameObject(spriteObjectName);
        go.transform.SetParent(mapTexture.transform, false);
        UISprite sprite = go.AddComponent<UISprite>();
        sprite.atlas = markerAtlas;
        return sprite;
    }

    /// <summary>
    /// (0,0) is the map's bottom left corner and (1,1) its top right.
    /// </summary>
    internal void SetPositionOnMap(UISprite sprite, Vector2 normalized)
    {
        sprite.transform.localPosition = new Vector3((normalized.x - 0.5f) * mapTexture.width,
                                                     (normalized.y - 0.5f) * mapTexture.height, 0f);
    }

    internal void Flash(UISprite sprite)
    {
        StartCoroutine(FlashSprite(sprite));
    }

    IEnumerator FlashSprite(UISprite sprite)
    {
        for (int i = 0; i < 6; i++)
        {
            sprite.enabled = !sprite.enabled;
            yield return WaitCache.GetWait(0.25f);
        }
        sprite.enabled = true;
    }
}
