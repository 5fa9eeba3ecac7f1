using UnityEngine;

namespace Mothership
{
    /// <summary>
    /// Hides the player's avatar in the hub while the garage or the robot shop is shown, and shows
    /// it again when the player goes back to the hub.
    /// </summary>
    internal sealed class AvatarHiderController
    {
        const string AVATAR_TAG = "Avatar";

        GameObject[] _avatars;

        public void HideAvatar()
        {
            SetAvatarsActive(false);
        }

        public void ShowAvatar()
        {
            SetAvatarsActive(true);
        }

        void SetAvatarsActive(bool active)
        {
            // Found while still shown; a hidden object can no longer be found by tag.
            if (_avatars == null)
                _avatars = GameObject.FindGameObjectsWithTag(AVATAR_TAG);

            for (int i = 0; i < _avatars.Length; i++)
                if (_avatars[i] != null)
                    _avatars[i].SetActive(active);
        }
    }
}
