using UnityEngine;

namespace CustomClasses.UI
{
    /// <summary>
    /// Makes the widget it sits on pulse until the player has done what it asks for, that is
    /// until the persistent settings hold its tag.
    /// </summary>
    public class FlashWidgetOnPPrefs : MonoBehaviour
    {
        public string persistentSettingsTag;
        public float flashSpeed = 4f;

        UIWidget _widget;
        bool _flashing;

        void Start()
        {
            _widget = GetComponent<UIWidget>();
            RecheckConditions();
        }

        public void RecheckConditions()
        {
            _flashing = PersistentSettings.HasTag(persistentSettingsTag) == false;

            if (_flashing == false && _widget != null)
                _widget.alpha = 1f;
        }

        void Update()
        {
            if (_flashing && _widget != null)
                _widget.alpha = 0.5f + 0.5f * Mathf.Cos(Time.time * flashSpeed);
        }
    }
}
