/*
 * Hands out Photon social connections through one lazily created shared instance, whose client is
 * also built on first request from the current player name and then reused by both methods;
 * results arrive only through the success or failure callbacks.
 */
using System;
using UnityEngine;

namespace SocialServiceLayer
{
    class PhotonSocialUtility : PhotonUtility
    {
        static PhotonSocialUtility instance;

        public static PhotonSocialUtility Instance
        {
            get
            {
                if (instance == null)
                    instance = new PhotonSocialUtility();

                return instance;
            }
        }

        /// <summary>
        /// Private, so the only instance comes from Instance.
        /// </summary>
        PhotonSocialUtility() { }

        public void GetRequestConnection(Action<PhotonRequestWrapper> onSuccess, Action<Exception> onFailed)
        {
            // Whichever method runs first creates the client; later calls reuse it.
            if (_photonClient == null)
                _photonClient = new SocialClient(PlayerIOUtility.Instance.MyPlayerName);

            _photonClient.CreateRequestWrapper(onSuccess, onFailed);
        }

        public void GetEventConnection(Action<PhotonEventWrapper> onSuccess, Action<Exception> onFailed)
        {
            if (_photonClient == null)
                _photonClient = new SocialClient(PlayerIOUtility.Instance.MyPlayerName);

            _photonClient.CreateEventConnection(onSuccess, onFailed);
        }
    }
}
