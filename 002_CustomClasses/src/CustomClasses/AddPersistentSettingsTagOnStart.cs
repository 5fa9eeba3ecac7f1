/*
 * Adds the tag named in tagToAdd to persistent settings at Start, and saves only when the tag was
 * not already there.
 */
using UnityEngine;

namespace CustomClasses
{
    class AddPersistentSettingsTagOnStart : MonoBehaviour
    {
        public string tagToAdd;

        void Start()
        {
            if (PersistentSettings.HasTag(tagToAdd) == false)
            {
                PersistentSettings.AddTag(tagToAdd);
                PersistentSettings.Save();
            }
        }
    }
}
