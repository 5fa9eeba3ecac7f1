/*
 * Builds a serial task list that unpacks every bundle whose packed .unity3d_c copy exists and
 * whose unpacked copy is missing or has a different hash. The first queued item updates the
 * loading screen text, each such bundle then gets its own decompress task from the web storage
 * request factory, and completion of the collection switches the text to the next login step.
 * Returns null when nothing needs unpacking, so callers can skip running the collection.
 */
namespace CustomClasses
{
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;

    using CustomClasses.Utils;

    using Services.Local;

    using Svelto.ServiceLayer;
    using Svelto.Tasks;

    internal static class CompressedFileUnpacker
    {
        public static SerialTaskCollection SetupBundleDecompressionTasks(List<string> bundlesThatWillBeLoaded, GenericLoadingScreen loadingScreen)
        {
            IServiceRequestFactory requestFactory = new WebStorageRequestFactory();
            // Set when the first bundle needs work; it both guards the one-time loading screen
            // task and tells the end of the method whether anything was queued.
            bool reusableTasksInitialized = false;
            var decompressionTasks = new SerialTaskCollection();
            foreach (string assetBundle in bundlesThatWillBeLoaded)
            {
                string compressedBundlePath;
                if (CompressedBundleExistsFor(assetBundle, out compressedBundlePath))
                {
                    if (File.Exists(assetBundle))
                    {
                        // Get the hash from the compressed bundle, so that the data bundle always
                        // nicely matches the actual bundle data (and any possible changes made to the bundle)
                        HashType hashMethodType;
                        // The hash type stored in the packed file decides which algorithm hashes
                        // the local file, so both sides are compared with the same method.
                        var compressedFileHash = CompressedFile.ExtractFileHashFromCompressedFile(compressedBundlePath, out hashMethodType);

                        // check if our local bundle hash is the same as the compressed bundle hash
                        var localFileHash = HashUtil.ComputeHash(hashMethodType, assetBundle);

                        if (HashUtil.AreHashesEqual(localFileHash, compressedFileHash))
                        {
                            // everything is fine, skip decompression
                            continue;
                        }
                    }

                    if (!reusableTasksInitialized)
                    {
                        decompressionTasks.Add(UpdateLoadingScreen(loadingScreen));
                        reusableTasksInitialized = true;
                    }

                    // Arguments are the packed file path and the folder the unpacked bundle
                    // belongs in.
                    var decompressFileTask = requestFactory.Create<IDecompressFileTask, string[]>(
                            new[]
                            {
                                compressedBundlePath,
                                Path.GetDirectoryName(assetBundle)
                            }) as ITask;
                    decompressionTasks.Add(decompressFileTask);

                    // A handler is added for each bundle that needs unpacking; each sets the same
                    // text once the whole collection completes.
                    decompressionTasks.onComplete += () =>
                        {
                            if (loadingScreen != null)
                            {
                                loadingScreen.text = StringTableBase<StringTable>.Instance.GetBody(StringCode.LOGIN_STEP_TEXT_1);
                            }
                        };
                }
            }
            if (!reusableTasksInitialized)
            {
                return null;
            }
            else
            {
                return decompressionTasks;
            }
        }

        /// <summary>
        /// Waits for the end of the current frame before showing the decompression text.
        /// </summary>
        private static IEnumerator UpdateLoadingScreen(GenericLoadingScreen loadingScreen)
        {
            yield return WaitCache.WaitForEndOfFrame();
            loadingScreen.text = StringTableBase<StringTable>.Instance.GetBody(StringCode.LOGIN_STEP_TEXT_DECOMP);
        }

        private static bool CompressedBundleExistsFor(string bundlePath, out string compressedBundlePath)
        {
            // Example: .../assetbundles/ui.unity3d maps to
            // .../assetbundles/compressed/ui.unity3d_c; a path without /assetbundles/ only has its
            // extension changed.
            compressedBundlePath = bundlePath
                .Replace("/assetbundles/", "/assetbundles/compressed/")
                .Replace(".unity3d", CompressedFile.CompressedBundleExtension);
            return File.Exists(compressedBundlePath);
        }
    }
}
