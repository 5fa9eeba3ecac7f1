/*
 * Maps a social event code onto the Photon event code and lets subclasses fire one stored
 * callback.
 */
using System;
using UnityEngine;

namespace SocialServiceLayer
{
    abstract class SocialEventListener : PhotonEventListener
    {
        Action _onEvent;

        public override int EventCode
        {
            get
            {
                // Goes through byte, so the enum value must fit 0 to 255.
                return (byte)SocialEventCode;
            }
        }

        public abstract SocialEventCode SocialEventCode{ get; }

        public void SetCallBack(Action callBack)
        {
            // Replaces any earlier callback rather than adding to it.
            _onEvent = callBack;
        }

        protected void Invoke()
        {
            // Throws if SetCallBack was never called.
            _onEvent.Invoke();
        }
    }
}
