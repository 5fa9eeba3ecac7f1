/*
 * Loads every tag XML file under the tag folder in a coroutine, up to 16 per frame, names each tag
 * after its file and stores the list in TagDataCache for CubeTagManager. Unlike the description
 * loader, it sorts paths before loading and does not reorder them by priority.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using CustomClasses.Mothership;
using Svelto.DataStructures;
using Svelto.ServiceLayer;
using Svelto.Tasks;
using UnityEngine;

using Console = Utility.Console;

namespace CustomClasses.Mothership.CubeTags
{
    class LoadCubeTagDataRequest : IServiceRequest, ITask, ILoadCubeTagDataRequest
    {
        private const int MAX_FILES_PER_FRAME = 16;

        public bool isDone { get; private set; }
        public float progress { get; private set; }

        public void Execute()
        {
            var files = Directory.GetFiles(CubeTagManager.TagDataFolder, "*.xml", SearchOption.AllDirectories);
            // Sorting by path fixes the order in which each cube's tags are added, and GetFlagTag
            // returns the first matching tag in that order.
            Array.Sort(files);

            TaskRunner.Instance.Run(LoadAllFilesTask(files, OnLoadingDone));
        }

        private IEnumerator LoadAllFilesTask(string[] paths, Action<FasterList<TagDataFile>> loadingFinishedCallBack)
        {
            int filesToLoadThisFrame = 0;

            int fileIndex = 0;

            var allFiles = new FasterList<TagDataFile>(paths.Length);


            while (fileIndex < paths.Length)
            {
                filesToLoadThisFrame++;
                var path = paths[fileIndex];
                TagDataFile desc = DeserializeFile(path);

                if (desc != null)
                {
                    // TagName is ignored by the serializer, so the file name is its only source:
                    // Tags/Red_Flag.xml gives "Red_Flag".
                    desc.TagName = Path.GetFileNameWithoutExtension(path);
                    allFiles.Add(desc);
                }
                else
                {
                    Console.LogError("Failed to load tag file: " + path);
                }

                //clamping value to 0,1 just to make sure
                progress = Mathf.Clamp01((float)fileIndex / paths.Length);
                // With 20 files, progress runs from 0 to 0.95 here and becomes 1 only in
                // OnLoadingDone.
                fileIndex++;
                
                if (filesToLoadThisFrame >= MAX_FILES_PER_FRAME)
                {
                    // Resetting the counter makes the loop yield after every 16th file, so 40
                    // files span three frames: 16, 16, then 8.
                    filesToLoadThisFrame = 0;
                    yield return WaitCache.WaitForEndOfFrame();
                }
            }
            
            //final trim
            allFiles = new FasterList<TagDataFile>(allFiles);

            //done
            loadingFinishedCallBack?.Invoke(allFiles);
        }

        private TagDataFile DeserializeFile(string path)
        {
            // Opened inside try, so a missing or locked file is logged and skipped.
            FileStream fs = null;

            try
            {
                fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                var serializer = new XmlSerializer(typeof(TagDataFile));
                var data = serializer.Deserialize(fs) as TagDataFile;
                fs.Close();
                return data;
            }
            catch (Exception e)
            {
                Console.LogError(new Exception("Error loading file " + path, e));
                fs?.Close();
                return null;
            }
        }

        //this is the loading callback
        public void OnLoadingDone(FasterList<TagDataFile> list)
        {
            // Marks the request finished and hands over the list; CubeTagManager takes it from the
            // cache and sets the cache to null.
            isDone = true;
            progress = 1f;

            //super crude way to pass this object
            TagDataCache.cachedData = list;

            Console.SystemLog("All tag files loaded");
        }

        /// <summary>
        /// Returns itself; the action is neither stored nor called.
        /// </summary>
        public IAbstractTask OnComplete(Action<bool> action)
        {
            return this;
        }
    }
}
