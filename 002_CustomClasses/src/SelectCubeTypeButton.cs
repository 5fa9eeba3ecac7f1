/*
 * The cube type is read from the parent's SelectorCubeButton in Start. On click it is
 * deep-broadcast through listenerParent, followed by Close. Without that parent component, clicks
 * do nothing.
 */
using Svelto.Communication.SignalChain;
using UnityEngine;

public sealed class SelectCubeTypeButton : MonoBehaviour
{
    public Transform listenerParent;

    SelectorCubeButton _cubeButton;

    void Start()
    {
        _cubeButton = transform.parent.gameObject.GetComponent<SelectorCubeButton>();
    }

    public void OnClick()
    {
        if (_cubeButton != null)
        {
            new SignalChain(listenerParent).DeepBroadcast(_cubeButton.type);
            new SignalChain(listenerParent).Broadcast(ButtonType.Close);   
        }
    }
}
