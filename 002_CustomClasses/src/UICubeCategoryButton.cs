using Svelto.Communication.SignalChain;
using UnityEngine;

/// <summary>
/// A cube category tab; clicking it sends its category up the signal chain to the layout.
/// </summary>
public sealed class UICubeCategoryButton : MonoBehaviour
{
    public CubeCategory cubeCategory;

    public void OnClick()
    {
        new BubbleSignal<IChainListener>(transform).TargetedDispatch(cubeCategory);
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }
}
