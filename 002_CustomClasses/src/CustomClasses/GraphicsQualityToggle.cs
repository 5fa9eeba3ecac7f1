/*
 * Removes or deactivates its GameObject whenever it is enabled while the current quality level is
 * below minimumGraphicsQuality.
 */
using UnityEngine;

namespace CustomClasses
{
    internal class GraphicsQualityToggle : MonoBehaviour
    {
        [Header("Minimum graphics quality that this object needs to be active")]
        public int minimumGraphicsQuality;
        public bool destroyObject = true;

        void OnEnable () {
            // Check quality level
            int lvl = QualitySettingsUtility.qualityLevel;
            // Equal levels pass; e.g. a minimum of 3 keeps the object at level 3 and removes it at
            // level 2.
            if (lvl < minimumGraphicsQuality) {
                if (destroyObject) {
                    Destroy(gameObject);
                } else {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
