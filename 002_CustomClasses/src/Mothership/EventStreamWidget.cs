using UnityEngine;

namespace Mothership
{
    /// <summary>
    /// One line of the event stream: a text over a background sprite, faded as a whole.
    /// </summary>
    public sealed class EventStreamWidget : MonoBehaviour
    {
        public UILabel label;
        public UISprite background;

        Color _originalBackgroundColor;
        bool _originalColorStored;

        public void SetLabelText(string text)
        {
            label.text = text;
        }

        public void SetAlpha(float alpha)
        {
            label.alpha = alpha;
            if (background != null)
                background.alpha = alpha;
        }

        /// <summary>
        /// The new colour keeps the current fade.
        /// </summary>
        public void SetBackgroundColor(Color color)
        {
            if (background == null)
                return;
            StoreOriginalColor();
            color.a = background.alpha;
            background.color = color;
        }

        public void ResetBackgroundColor()
        {
            if (background == null || !_originalColorStored)
                return;
            Color color = _originalBackgroundColor;
            color.a = background.alpha;
            background.color = color;
        }

        void StoreOriginalColor()
        {
            if (_originalColorStored)
                return;
            _originalBackgroundColor = background.color;
            _originalColorStored = true;
        }
    }
}
