using UnityEngine;

namespace CustomClasses.Audio {
    /// <summary>
    /// Holds scripts for attaching a custom audio bundle
    /// </summary>
    public class AudioBundleInfo : BundleInfo
    {
        public UnityEngine.GameObject[] audioComponentGameObjectsToInclude;
        public CustomAudioRandomization[] customRandomizationData;

        /// <summary>
        /// Gets the registrationName prefixed with `audio_`
        /// </summary>
        public override string GetRegistrationName()
        {
            // The prefix keeps audio bundle names from clashing with other bundle types under the
            // same base name.
            return "audio_" + base.GetRegistrationName();
        }

        /// <summary>
        /// The name of the object that the kubes audio is supposed to attach to
        /// </summary>
        public string fabricAudioParentName = "kubes";
    }
}
