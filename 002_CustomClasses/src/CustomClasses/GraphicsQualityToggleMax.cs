/*
 * Each time this component is enabled, it compares the current quality level with a maximum and
 * removes its object when the level is higher.
 */
using UnityEngine;

namespace CustomClasses
{
    class GraphicsQualityToggleMax : MonoBehaviour
    {
        public bool destroyObject = true;
        
        [Header("Maximum graphics quality that this object needs to be active")]
        public int maximumGraphicsQuality;

        void OnEnable()
        {
            var qualityLevel = QualitySettingsUtility.qualityLevel;
            // With a maximum of 2, levels 0 to 2 keep the object and level 3 removes it.
            if (qualityLevel > maximumGraphicsQuality)
            {
                if (destroyObject)
                {
                    // destroyObject picks between destroying the object and only deactivating it.
                    Destroy(gameObject);
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
