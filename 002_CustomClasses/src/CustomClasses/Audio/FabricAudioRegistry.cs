using Svelto.DataStructures;
using UnityEngine;

namespace CustomClasses.Audio
{
    /// <summary>
    /// Stores audio bundles loaded by LoadContentSource.
    /// This should only be accessed by CustomClasses.ContentSources.LoadContentSource
    /// </summary>
    static class FabricAudioRegistry
    {
        /// <summary>
        /// Duplicates are not checked, so registering the same bundle twice attaches its audio
        /// twice.
        /// </summary>
        internal static void RegisterBundle(AudioBundleInfo info)
        {
            bundles.Add(info);
        }

        internal static FasterList<AudioBundleInfo> bundles = new FasterList<AudioBundleInfo>();
    }
}
