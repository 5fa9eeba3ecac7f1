/*
 * Runs a coroutine on the TaskRunner that loads Config.xml from the folder above the game data
 * folder into Config.Current, creating a default file if none exists. Once per process run it also
 * writes Config_Template.xml from a fresh Config. Each attempt deserializes the file and, when
 * that succeeds, writes it back so the file matches the current Config layout; a file that fails
 * to parse is replaced in memory by defaults and left untouched on disk.
 */
using System.IO;
using System.Xml.Serialization;
using Svelto.Tasks;
using UnityEngine;

namespace Services.Local
{
    /// <summary>
    /// Loads Config.xml next to the game data folder, writing a default file when none exists, and
    /// retries every second on access violations and I/O errors.
    /// </summary>
    class LoadLocalConfigRequest : ILoadLocalConfigRequest
    {
        /// <summary>
        /// Static so the template is written at most once per run, even across several request
        /// instances or retries.
        /// </summary>
        private static bool TemplateDoneThisRun = false;
        private const string FILENAME = "Config";

        public bool isDone { get; private set; }
        public float progress { get; private set; }

        public void Execute()
        {
            Utility.Console.Log("Start loading Config.xml");
            TaskRunner.Instance.Run(LoadConfigTask());
        }

        /// <summary>
        /// Retries wait one second through WaitCache, so a locked or unreadable file is polled
        /// until it can be opened.
        /// </summary>
        System.Collections.IEnumerator LoadConfigTask()
        {
            // Only AccessViolationException and IOException lead to a retry; any other exception ends the task
            // without setting isDone.
            for (;;)
            {
                bool success = true;
                try
                {
                    AttemptLoadConfig();
                }
                catch (System.AccessViolationException e)
                {
                    Utility.Console.LogError(e);
                    success = false;
                }
                catch (IOException e)
                {
                    Utility.Console.LogError(e);
                    success = false;
                }

                if (success) break;
                yield return WaitCache.GetWait(1f);
            }

            isDone = true;
            progress = 1f;
            Utility.Console.Log("Loaded Config.xml");
        }

        private void AttemptLoadConfig()
        {
            Utility.Console.Log("Attempt load config file...");

            if (!TemplateDoneThisRun)
            {
                try
                {
                    // The StreamWriter is opened outside Serialize's own try, so an IOException
                    // surfaces here and is only logged, letting the real config load regardless;
                    // TemplateDoneThisRun is set either way.
                    Serialize("Config_Template", new Config());
                }
                catch (IOException ex)
                {
                    Debug.Log(ex);
                }

                TemplateDoneThisRun = true;
            }

            if (!File.Exists(GetFilePath(FILENAME)))
            {
                Serialize(FILENAME, new Config());
            }

            Deserialize(FILENAME, true);
        }

        void Serialize(string filename, Config conf)
        {
            string path = GetFilePath(filename);
            TextWriter tw = new StreamWriter(path);

            try
            {
                XmlSerializer xser = new XmlSerializer(typeof(Config));
                xser.Serialize(tw, conf);
                tw.Close();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                Utility.Console.LogError("Failed to Serialize Config.xml. Check log for more information.");
            }
        }

        void Deserialize(string filename, bool reserialize = false)
        {
            string path = GetFilePath(filename);
            // Opening sits outside the try, so an IOException here, e.g. a locked file or a
            // FileNotFoundException, reaches the retry loop instead of falling back to defaults.
            FileStream fs = new FileStream(path, FileMode.Open);

            try
            {
                XmlSerializer xser = new XmlSerializer(typeof(Config));
                Config.Current = (Config) xser.Deserialize(fs);
                Config.Current.OnPostLoad();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                Utility.Console.LogError("Failed to Load Config.xml. Check log for more information.");
                Config.Current = new Config();
                // Clearing reserialize keeps the unparsable file on disk instead of overwriting it
                // with defaults.
                reserialize = false;
            }

            fs.Close();

            if (reserialize) 
                Serialize(filename, Config.Current);
        }

        string GetFilePath(string filename)
        {
            // E.g. dataPath /Game/Game_Data and Config give /Game/Game_Data/../Config.xml, which
            // resolves next to the data folder.
            return Application.dataPath + "/../" + filename + ".xml";
        }

        public Svelto.Tasks.IAbstractTask OnComplete(System.Action<bool> action)
        {
            return this;
        }
    }
}
