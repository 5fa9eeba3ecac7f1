/*
 * On click, dispatches a RecoverPassword login message through a bubble signal rooted at this
 * transform; Start must run first.
 */
using Svelto.Communication.SignalChain;
using UnityEngine;

namespace Login
{
    public class ForgotPassword : MonoBehaviour
    {
        private BubbleSignal<Login> _signal;

        private void Start()
        {
            _signal = new BubbleSignal<Login>(transform);
        }

        private void OnClick()
        {
            _signal.TargetedDispatch<string>(LoginMessages.RecoverPassword);
        }
    }
}
