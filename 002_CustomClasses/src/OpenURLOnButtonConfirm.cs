/*
 * Signal-chain listener that opens the configured URL in the system browser when a Confirm button
 * message arrives and the URL is not empty.
 */
using System;
using Svelto.Communication.SignalChain;
using UnityEngine;

public sealed class OpenURLOnButtonConfirm : MonoBehaviour, IChainListener
{
    public string url = string.Empty;

    public void Listen<T>(T message)
    {
        if (message is ButtonType)
        {
            var button = (ButtonType) Convert.ToInt32(message);
            if (button == ButtonType.Confirm && url != string.Empty)
                Application.OpenURL(url);
        }
    }

}
