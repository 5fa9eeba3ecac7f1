using System.Collections;
using System.IO;
using UnityEngine;

namespace CustomClasses
{
    static class AssetBundleUtility
    {
        /// <summary>
        /// Starts the load on TaskRunner and returns at once. If the file is missing the callback
        /// never runs.
        /// </summary>
        internal static void LoadBundleAsync(string path, OnAssetBundleLoaded onBundleLoaded, bool warnMissing = true)
        {
            DesignByContract.Check.Require(onBundleLoaded != null, "onBundleLoaded is null");

            if (File.Exists(path))
            {
                var loadBundleTask = Internal_LoadBundle(path, onBundleLoaded);
                TaskRunner.Instance.Run(loadBundleTask);
            }
            else
            {
                if (warnMissing)
                    Utility.Console.LogError("AssetBundle " + path + " does not exist");
            }
        }

        /// <summary>
        /// The same as LoadBundleAsync but for running inside a coroutine the caller owns; on a
        /// missing file it finishes without calling back. Unless storeBundle is set, the bundle is
        /// unloaded after the callback (the assets taken from it stay).
        /// </summary>
        internal static IEnumerator LoadBundleAsyncTask(string path, OnAssetBundleLoaded onBundleLoaded, bool warnMissing = true, bool storeBundle = false)
        {
            DesignByContract.Check.Require(onBundleLoaded != null, "onBundleLoaded is null");
            if (File.Exists(path))
            {
                yield return Internal_LoadBundle(path, storeBundle ? onBundleLoaded : delegate (AssetBundle bundle)
                {
                    onBundleLoaded(bundle);
                    bundle.Unload(false);
                });
            }
            else
            {
                if (warnMissing)
                    Utility.Console.LogError("AssetBundle " + path + " does not exist");
                yield break;
            }
        }

        internal static IEnumerator Internal_LoadBundle(string path, OnAssetBundleLoaded onBundleLoaded)
        {
            // The whole file is read into memory at once, on the calling thread, before the async
            // create begins.
            var bytes = File.ReadAllBytes(path);
            var bundleTask = AssetBundle.CreateFromMemory(bytes);
            yield return bundleTask;
            // The callback runs only if the create has finished. If not, the caller gets nothing
            // at all.
            if (bundleTask.isDone)
            {
                onBundleLoaded(bundleTask.assetBundle);
            }
        }
    }
}
