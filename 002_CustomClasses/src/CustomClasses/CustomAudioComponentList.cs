/*
 * Holds inspector-assigned audio GameObjects and pairs of event name and count for custom
 * randomization.
 */
using UnityEngine;

namespace CustomClasses
{
    public class CustomAudioComponentList : MonoBehaviour
    {
        public GameObject[] components;
        public CustomAudioRandomization[] customRandomization;
    }

    [System.Serializable]
    public class CustomAudioRandomization
    {
        public string eventName;
        public int count;
    }
}
