/*
 * Pins a UISprite to one sprite name: once Initialize has stored the sprite and the name, every
 * LateUpdate writes that name back if anything else changed it.
 */
namespace CustomClasses.UI
{
    using UnityEngine;

    internal class ForceSprite : MonoBehaviour
    {
        private UISprite _sprite;
        private string _forcedSprite;

        public void Initialize(UISprite sprite, string forcedSprite)
        {
            _sprite = sprite;
            _forcedSprite = forcedSprite;
        }

        private void LateUpdate()
        {
            if (_sprite.spriteName != _forcedSprite)
            {
                _sprite.spriteName = _forcedSprite;
            }
        }
    }
}
