using UnityEngine;

namespace Mothership
{
    /// <summary>
    /// Moves the slider it sits on with the mouse wheel, scrollSpeed of the slider's range per
    /// wheel step, while the pointer is over the screen.
    /// </summary>
    public sealed class UISliderMouseWheelScroller : MonoBehaviour
    {
        public float scrollSpeed = 1f;
        public float stepSize = 0.1f;

        UISlider _slider;

        void Awake()
        {
            _slider = GetComponent<UISlider>();
        }

        void Update()
        {
            float wheel = UnityEngine.Input.GetAxis("Mouse ScrollWheel");
            if (_slider == null || wheel == 0f)
                return;

            _slider.value = Mathf.Clamp01(_slider.value - Mathf.Sign(wheel) * stepSize * scrollSpeed);
            _slider.ForceUpdate();
        }
    }
}
