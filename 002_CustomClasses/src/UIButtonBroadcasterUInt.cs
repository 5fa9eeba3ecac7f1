using Svelto.Communication.SignalChain;
using UnityEngine;

/// <summary>
/// A button that sends its value up the signal chain when clicked.
/// </summary>
public sealed class UIButtonBroadcasterUInt : MonoBehaviour
{
    public uint sendValue;

    public void OnClick()
    {
        new SignalChain(transform).Send(sendValue);
    }
}
