/*
 * Reads every cube-description XML file in the data folder inside a task spread over frames, and
 * logs and skips any file it cannot read. The list, sorted by priority, is left in
 * DescriptionDataCache for CubeDescriptionManager to take. isDone and progress report the task's
 * state.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CustomClasses.Mothership;
using Svelto.DataStructures;
using Svelto.ServiceLayer;
using Svelto.Tasks;
using UnityEngine;

using Console = Utility.Console;

namespace CustomClasses.Mothership.CubeDescriptions
{
    class LoadCubeDescriptionDataRequest : IServiceRequest, ITask, ILoadCubeDescriptionDataRequest
    {
        /// <summary>
        /// At 1 the loop yields at the end of every file, so N files take at least N frames.
        /// </summary>
        private const int MAX_FILES_PER_FRAME = 1;

        public bool isDone { get; private set; }
        public float progress { get; private set; }

        public void Execute()
        {
            var files = Directory.GetFiles(CubeDescriptionManager.DescriptionDataFolder, "*.xml", SearchOption.AllDirectories);

            TaskRunner.Instance.Run(LoadAllFilesTask(files, OnLoadingDone));
        }
        
        /// <summary>
        /// Sets progress to 1 and stores the list; CubeDescriptionManager.OnFrameworkInitialized
        /// then takes it from the cache and sets the cache to null.
        /// </summary>
        private void OnLoadingDone(FasterList<DescriptionDataFile> list)
        {
            isDone = true;
            progress = 1f;

            //super crude way to pass this object
            DescriptionDataCache.cachedData = list;

            Console.SystemLog("All description files loaded");
        }
        
        /// <summary>
        /// Files are sorted by ascending Priority after loading. OrderBy is stable, so ties keep
        /// their load order. The manager's Builder rejects equal or lower priorities, so among
        /// equal priorities the first file wins, and a later file with a higher priority overrides
        /// it.
        /// </summary>
        private IEnumerator LoadAllFilesTask(string[] paths, Action<FasterList<DescriptionDataFile>> loadingFinishedCallback)
        {
            int filesToLoadThisFrame = 0;

            int fileIndex = 0;

            var allFiles = new FasterList<DescriptionDataFile>(paths.Length);


            while (fileIndex < paths.Length)
            {
                filesToLoadThisFrame++;
                var path = paths[fileIndex];
                DescriptionDataFile desc = DeserializeFile(path);

                if (desc != null)
                {
                    allFiles.Add(desc);
                }
                else
                {
                    Console.LogError("Failed to load description file: " + path);
                }

                //clamping value to 0,1 just to make sure
                progress = Mathf.Clamp01((float)fileIndex / paths.Length);
                // progress is computed before this increment, so with 4 files it reads 0, 0.25,
                // 0.5 and 0.75, and reaches 1 only in OnLoadingDone.
                fileIndex++;

                if (filesToLoadThisFrame >= MAX_FILES_PER_FRAME)
                {
                    yield return WaitCache.WaitForEndOfFrame();
                }
            }

            //final trim and ordering
            allFiles = new FasterList<DescriptionDataFile>(allFiles.OrderBy(x => x.Priority), 4);

            //done
            loadingFinishedCallback?.Invoke(allFiles);
        }

        /// <summary>
        /// On any open or parse error this logs the cause and returns null, and the stream is
        /// closed on both paths.
        /// </summary>
        private DescriptionDataFile DeserializeFile(string path)
        {
            FileStream fs = null;

            try
            {
                fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                var serializer = new XmlSerializer(typeof(DescriptionDataFile));
                var data = serializer.Deserialize(fs) as DescriptionDataFile;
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
        

        /// <summary>
        /// Returns itself without storing or calling the action.
        /// </summary>
        public IAbstractTask OnComplete(Action<bool> action)
        {
            return this;
        }
    }
}
