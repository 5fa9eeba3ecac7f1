using UnityEngine;

namespace Mothership
{
    /// <summary>
    /// Puts the slider it sits on back to the start each time it is shown, unless told not to.
    /// </summary>
    public sealed class UISliderResetter : MonoBehaviour
    {
        public bool resetOnEnable = true;

        void OnEnable()
        {
            if (!resetOnEnable)
                return;

            UISlider slider = GetComponent<UISlider>();
            if (slider != null)
            {
                slider.value = 0f;
                slider.ForceUpdate();
            }
        }
    }
}
