using Svelto.Communication.SignalChain;
using UnityEngine;

/// <summary>
/// A button that sends its value up to the nearest chain listener when clicked.
/// </summary>
public sealed class UIButtonBroadcasterUInt : MonoBehaviour
{
    public uint sendValue;

    public void OnClick()
    {
        new BubbleSignal<IChainListener>(transform).TargetedDispatch(sendValue);
    }
}
