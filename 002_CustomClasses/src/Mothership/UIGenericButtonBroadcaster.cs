using Svelto.Communication.SignalChain;
using UnityEngine;

namespace Mothership
{
    /// <summary>
    /// A button that sends its ButtonType to a listener when clicked; without a listener it sends
    /// to its own object.
    /// </summary>
    public sealed class UIGenericButtonBroadcaster : MonoBehaviour
    {
        public ButtonType buttonType;
        public Transform listener;

        public void OnClick()
        {
            new SignalChain(listener != null ? listener : transform).Send(buttonType);
        }
    }
}
