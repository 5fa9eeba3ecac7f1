/*
 * On click, dispatches the LoginClicked message through a bubble signal from this transform,
 * targeted at the Login component.
 */
using Svelto.Communication.SignalChain;

namespace Login
{
    using UnityEngine;

    public class LoginButton : MonoBehaviour
    {
        private BubbleSignal<Login> _signal;

        void Start ()
        {
            _signal = new BubbleSignal<Login>(this.transform);
        }

        void OnClick() {
            _signal.TargetedDispatch<string>(LoginMessages.LoginClicked);
        }   
    }
}
