/*
 * Hides its own GameObject when a signal-chain message is the CROSS button type; every other
 * message is ignored.
 */
using Svelto.Communication.SignalChain;
using UnityEngine;

public class CloseWindowListener : MonoBehaviour, IChainListener
{
    public void Listen<T>(T message)
    {
        if (message is ButtonType && (int)(ButtonType)(object)message == (int)ButtonType.CROSS)
        {
            gameObject.SetActive(false);
        }
    }
}
