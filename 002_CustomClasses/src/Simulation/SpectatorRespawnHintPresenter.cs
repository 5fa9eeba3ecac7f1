/*
 * Picks an XML hint config by game mode and downloads it from a server address. It keeps a copy of
 * that config and of each hint image in a local cache folder named after the config. From these it
 * builds a list of texture/text pairs, filtered by the player's tier and team rules.
 * OnDependenciesInjected sets the address and filename first, then requests overclocker level
 * data; only the answer to that request raises the $OC_MAX$ value and starts the download
 * coroutine. The view registers itself and asks for a new random hint when it is enabled and every
 * 15 seconds after that. OnFrameworkDestroyed destroys the loaded textures and drops the list.
 */
using JetBrains.Annotations;
using PlayerIOClient;
using Svelto.Context;
using Svelto.IoC;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using Svelto.ServiceLayer;

namespace Simulation
{
    internal class SpectatorRespawnHintPresenter : IInitialize, IWaitForFrameworkDestruction
    {
        /// <summary>
        /// Values substituted into hint text when a hint is loaded; maxOC starts at 13 and
        /// HandleOCDataLoaded only ever raises it.
        /// </summary>
        internal class PlaceholderValues
        {
            internal uint maxOC = 13;
        }

        /// <summary>
        /// Base address read from the server environment; a trailing slash is appended, and it is
        /// cleared when a live build points at a "/dev" address for a non-dev user.
        /// </summary>
        private string DataAddress = "";
        /// <summary>
        /// Name of the chosen config file, fixed once in OnDependenciesInjected and used both as
        /// the download path and as the cache filename.
        /// </summary>
        private string ConfigFilename = "";
        /// <summary>
        /// Config filename without its extension, used as the cache subfolder, e.g.
        /// "hintsMP_TDM.xml" gives "hintsMP_TDM".
        /// </summary>
        private string ConfigFolder = "";

        /// <summary>
        /// Filled one hint at a time by OnHintLoaded while the coroutine runs, so the view can pick
        /// from a partly loaded list.
        /// </summary>
        private List<HintData> _hintData = new List<HintData>();
        private PlaceholderValues _placeholders = new PlaceholderValues();

        /// <summary>
        /// -1 means nothing has been shown yet, so the first pick excludes no index.
        /// </summary>
        private int _lastHintIdx = -1;

        private const string LOCAL_CACHE_FOLDER = "../HintCache";

        [Inject(true)] internal IServiceRequestFactory serviceFactory { private get; set; }

        #region SetupStuff

        private SpectatorHintView _view;

        /// <summary>
        /// Stores the view that SetCurrentHint writes to; the view calls this from its own
        /// OnDependenciesInjected.
        /// </summary>
        public void RegisterView(SpectatorHintView view)
        {
            _view = view;
        }

        public void OnDependenciesInjected()
        {
            if (ServEnv.Exists())
            {
                ServEnv.TryGetValue("RespawnHintsUrl", out DataAddress);
                // Multiplayer picks a file per mode style (battle arena, team deathmatch, other);
                // single player always uses its own file.
                if (WorldSwitching.IsMultiplayer())
                {
                    if (GameModeUtil.IsBattleArenaStyle(WorldSwitching.GetGameModeType()))
                    {
                        ConfigFilename = "hintsMP_Normal.xml";
                    }
                    else if (GameModeUtil.IsTeamDeathmatchStyle(WorldSwitching.GetGameModeType()))
                    {
                        ConfigFilename = "hintsMP_TDM.xml";
                    }
                    else
                    {
                        ConfigFilename = "hintsMP.xml";
                    }
                }
                else
                {
                    ConfigFilename = "hintsSP.xml";
                }

                Utility.Console.Log("Loading hints type: " + ConfigFilename);

                // Everything after the last dot is cut off; a name with no dot is used whole as
                // the folder.
                if (ConfigFilename.Contains('.'))
                {
                    ConfigFolder = ConfigFilename.Substring(0, ConfigFilename.LastIndexOf('.'));
                }
                else
                {
                    ConfigFolder = ConfigFilename;
                }

                DataAddress = DataAddress + "/";

                // The address is emptied only when all three hold: live environment, a "/dev" path
                // in any letter case, and a non-dev user.
                if (PlayerIOUtility.Instance.isLiveEnvironment && DataAddress.ToLower().Contains("/dev") && !CustomClasses.ModerationData.IsDev)
                {
                    DataAddress = "";
                }
            }

            // Hint loading is chained to this answer, so maxOC is final before any hint text is
            // built.
            var serviceCommand = serviceFactory.Create<ILoadOverclockerLevelDataFromCacheRequest>();
            serviceCommand.SetAnswer(new ServiceAnswer<Dictionary<uint, OverclockerLevelData>>(sd => HandleOCDataLoaded(sd)));
            serviceCommand.Execute();
        }
        #endregion

        #region Load Hints from url
        /// <summary>
        /// The textures were created by this presenter from bytes or downloads, so it destroys them
        /// here; the list is set to null afterwards.
        /// </summary>
        public void OnFrameworkDestroyed()
        {
            foreach (HintData hintData in _hintData)
            {
                UnityEngine.Object.Destroy(hintData.texture);
            }
            _hintData.Clear();
            _hintData = null;
        }

        /// <summary>
        /// Raises maxOC to the largest level key when that key is larger, e.g. keys 1..20 give 20,
        /// while keys up to 10 leave 13. It then starts the download coroutine.
        /// </summary>
        private void HandleOCDataLoaded(Dictionary<uint, OverclockerLevelData> sd)
        {
            foreach (uint lvl in sd.Keys)
            {
                if (lvl > _placeholders.maxOC)
                {
                    _placeholders.maxOC = lvl;
                }
            }

            TaskRunner.Instance.RunManaged(UpdateImages(ConfigFilename));
        }

        public void UpdateHintTexture()
        {
            SetCurrentHint();
        }

        /// <summary>
        /// With more than two hints it keeps re-rolling until the index differs from the last one,
        /// e.g. count 3 and last 1 retries while it draws 1. With one or two hints the same hint
        /// may repeat. With none nothing changes on the view.
        /// </summary>
        private void SetCurrentHint()
        {
            int count = _hintData.Count;
            if (count > 0)
            {
                if (count > 2)
                {
                    int randomIdx = UnityEngine.Random.Range(0, count);

                    while (randomIdx == _lastHintIdx)
                    {
                        randomIdx = UnityEngine.Random.Range(0, count);
                    }
                    _lastHintIdx = randomIdx;
                    _view.SetCurrentHint(_hintData[_lastHintIdx]);
                }
                else
                {
                    _lastHintIdx = UnityEngine.Random.Range(0, count);
                    _view.SetCurrentHint(_hintData[_lastHintIdx]);
                }
            }
        }

        /// <summary>
        /// Downloads the config and, on success, runs CreateHints inside this coroutine; on error
        /// it only logs. Either way the final log reports how many hints are in the list.
        /// </summary>
        private IEnumerator UpdateImages(string configFile)
        {
            Utility.Console.SystemLog("[" + GetType().Name + "] Start updating hint images from " + configFile);

            using (WWW configData = new WWW(DataAddress + configFile)) 
            {
                yield return configData;

                if (configData.error == null)
                {
                    // The tier passed down is the highest player tier, and a hint is kept only if
                    // it lists that tier.
                    yield return CreateHints(configFile, configData.text, LobbyClientUnity.GetMaxTierPlayer());
                }
                else
                {
                    Utility.Console.LogError(String.Format("Error downloading hint config [SourceAddress: {0}, Error {1}]", DataAddress + configFile, configData.error));
                }
            }
            Utility.Console.SystemLog(String.Format("[{0}] loading complete, loaded {1} hints", GetType().Name, _hintData.Count));
        }

        /// <summary>
        /// When the downloaded text differs from the cached copy, every file in the cache folder is
        /// deleted before the new config is written. That includes the cached images, so images are
        /// fetched again after any config change. Each hint element anywhere in the document is
        /// then processed in order, one at a time.
        /// </summary>
        private IEnumerator CreateHints(string fileName, string text, uint tier)
        {
            if (!ConfigCacheValid(fileName, text))
            {
                if (Directory.Exists(GetLocalCacheFolder()))
                {
                    DeleteCache();
                }
                CacheConfig(fileName, text);
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(text);

            XmlNodeList hintNodeList = doc.SelectNodes("//hint");

            foreach (XmlNode node in hintNodeList)
            {
                yield return DownloadHintImage(node, tier);
            }
        }

        private void CacheConfig(string fileName, string text)
        {
            string localFolder = GetLocalCacheFolder();
            if (!Directory.Exists(localFolder))
            {
                DirectoryUtil.CreateDirectoryAndLog(localFolder);
            }

            System.IO.File.WriteAllText(localFolder + "/" + fileName, text);
        }

        /// <summary>
        /// Only files directly inside the cache folder are removed; subfolders and the folder
        /// itself stay.
        /// </summary>
        private void DeleteCache()
        {
            System.IO.DirectoryInfo cacheDirectoryInfo = new System.IO.DirectoryInfo(GetLocalCacheFolder());

            System.IO.FileInfo[] files = cacheDirectoryInfo.GetFiles();

            foreach (System.IO.FileInfo file in files)
            {
                file.Delete();
            }
        }

        /// <summary>
        /// Valid only when a cached file with this name exists and its text matches the new config
        /// exactly; any difference, even whitespace, counts as stale.
        /// </summary>
        private bool ConfigCacheValid(string filename, string newConfig)
        {
            if (Directory.Exists(GetLocalCacheFolder()) && File.Exists(GetLocalCacheFolder() + "/" + filename))
            {
                string chachedConfig = File.ReadAllText(GetLocalCacheFolder() + "/" + filename);

                return chachedConfig == newConfig;
            }
            return false;
        }

        /// <summary>
        /// A hint is kept when one of its tiers//t values equals the tier and all three validators
        /// pass; Any and &amp;&amp; stop at the first failure. The cache key is only the file name
        /// of imageurl, e.g. "a/b.png" is cached as "b.png" but downloaded from DataAddress +
        /// "img/a/b.png".
        /// </summary>
        private IEnumerator DownloadHintImage(XmlNode node, uint tier)
        {
            IEnumerable<XmlNode> tierItems = node.SelectNodes("tiers//t").Cast<XmlNode>();

            if (tierItems.Any(tierNode => Convert.ToUInt32(tierNode.InnerText) == tier) 
                && ValidateAnyTeams(node) 
                && ValidatePlayerTeams(node)
                && ValidateTags(node))
            {
                string localizedText = node.SelectSingleNode("text").InnerText;
                string imageName = node.SelectSingleNode("imageurl").InnerText;
                string cachedFilePath = GetLocalCacheFolder() + "/" + Path.GetFileName(imageName);

                if (File.Exists(cachedFilePath))
                {
                    byte[] rawTextureData = File.ReadAllBytes(cachedFilePath);

                    // The 2x2 size is a starting size; LoadImage resizes the texture to the
                    // image's own size.
                    Texture2D texture2D = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                    texture2D.LoadImage(rawTextureData);
                    texture2D.name = "HintTex_cache_" + Path.GetFileName(cachedFilePath);
                    OnHintLoaded(texture2D, localizedText);
                }
                else
                {
                    string sourceAddress = DataAddress + "img/" + imageName;
                    using (WWW www = new WWW(sourceAddress))
                    {
                        yield return www;

                        if (www.error == null)
                        {
                            string localCacheFolder = GetLocalCacheFolder();
                            if (!Directory.Exists(localCacheFolder))
                            {
                                DirectoryUtil.CreateDirectoryAndLog(localCacheFolder);
                            }

                            // The raw bytes are written before the texture is used, so later runs
                            // take the cached branch without a network request.
                            File.WriteAllBytes(cachedFilePath, www.bytes);

                            var tex = www.texture;
                            tex.name = "HintTex_net_" + Path.GetFileName(cachedFilePath);
                            OnHintLoaded(tex, localizedText);
                        }
                        else
                        {
                            Utility.Console.LogError("Error downloading hint image [SourceAddress: " + sourceAddress + ", Error " + www.error + "]");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks the hint against every team in the lobby. Any forbidden id that is present
        /// rejects the hint; if required ids are listed, at least one must be present; with neither
        /// list it passes. E.g. teams {0,1}, forbidden 2 and required 1 gives true.
        /// </summary>
        public bool ValidateAnyTeams(XmlNode imageNode)
        {
            HashSet<int> teams = LobbyClientUnity.GetAllTeams();

            if (imageNode.SelectSingleNode("forbiddenAnyTeams//id") != null)
            {
                IEnumerable<XmlNode> forbtiddenTeams = imageNode.SelectNodes("forbiddenAnyTeams//id").Cast<XmlNode>();

                if (forbtiddenTeams.Any(teamNode => teams.Contains(Convert.ToInt32(teamNode.InnerText))))
                {
                    return false;
                }
            }

            if (imageNode.SelectSingleNode("requiredAnyTeams//id") != null)
            {
                IEnumerable<XmlNode> requiredTeams = imageNode.SelectNodes("requiredAnyTeams//id").Cast<XmlNode>();

                return requiredTeams.Any(teamNode => teams.Contains(Convert.ToInt32(teamNode.InnerText)));
            }

            return true;
        }

        /// <summary>
        /// Same forbidden/required rules as ValidateAnyTeams, but checked against the local
        /// player's single team.
        /// </summary>
        public bool ValidatePlayerTeams(XmlNode imageNode)
        {
            int myTeam = LobbyClientUnity.GetMyTeam();
            if (imageNode.SelectSingleNode("forbiddenPlayerTeams//id") != null)
            {
                IEnumerable<XmlNode> forbiddenTeams = imageNode.SelectNodes("forbiddenPlayerTeams//id").Cast<XmlNode>();

                if (forbiddenTeams.Any(teamNode => myTeam == Convert.ToInt32(teamNode.InnerText)))
                {
                    return false;
                }
            }

            if (imageNode.SelectSingleNode("requiredPlayerTeams//id") != null)
            {
                IEnumerable<XmlNode> requiredTeams = imageNode.SelectNodes("requiredPlayerTeams//id").Cast<XmlNode>();

                return requiredTeams.Any(teamNode => myTeam == Convert.ToInt32(teamNode.InnerText));
            }

            return true;
        }

        /// <summary>
        /// Split with no arguments breaks the tag text on whitespace; each tag is only logged, and
        /// the method returns true in every case.
        /// </summary>
        public bool ValidateTags(XmlNode imageNode)
        {
            if (imageNode.SelectSingleNode("requiredBattleTags") != null)
            {
                string requiredTags = imageNode.SelectSingleNode("requiredBattleTags").InnerText;

                string[] tags = requiredTags.Split();

                foreach (string tag in tags)
                {
                    Debug.Log(tag);
                }
            }

            if (imageNode.SelectSingleNode("forbiddenBattleTags") != null)
            {
                string forbiddenTags = imageNode.SelectSingleNode("forbiddenBattleTags").InnerText;

                string[] tags = forbiddenTags.Split();

                foreach (string tag in tags)
                {
                    Debug.Log(tag);
                }
            }

            return true;
        }

        #endregion

        #region Helper
        /// <summary>
        /// Runs once per hint at load time, so the text keeps the maxOC value from that moment.
        /// </summary>
        public string ReplacePlaceholders(string text)
        {
            text = text.Replace("$OC_MAX$", _placeholders.maxOC.ToString());

            return text;
        }

        /// <summary>
        /// Each config type gets its own subfolder under Data/HintCache next to the application
        /// data path.
        /// </summary>
        private string GetLocalCacheFolder()
        {
            return Application.dataPath + "/../Data/HintCache" + "/" + ConfigFolder;
        }

        private void OnHintLoaded(Texture2D texture, string text)
        {
            _hintData.Add(new HintData(texture, ReplacePlaceholders(text)));
        }
        #endregion
    }

    #region View
    /// <summary>
    /// Shows one hint's texture and text, and asks the presenter for a new hint on enable and every
    /// HINT_TIME seconds while enabled.
    /// </summary>
    public class SpectatorHintView : MonoBehaviour, IInitialize
    {
        private const float HINT_TIME = 15.0f;

        public UITexture hintTexture;
        public UILabel hintLabel;

        [Inject(true)] internal SpectatorRespawnHintPresenter presenter {get;  set;}

        /// <summary>
        /// Game time at which Update next asks the presenter for a new hint.
        /// </summary>
        private float _nextHint;

        public void OnDependenciesInjected()
        {
            presenter.RegisterView(this);
        }

        internal void SetCurrentHint(HintData hint)
        {
            hintTexture.mainTexture = hint.texture;
            hintLabel.text = hint.text;
        }

        void Start()
        {
        }

        /// <summary>
        /// Enabling restarts the 15-second timer and requests a hint at once; if no hints are
        /// loaded yet, the view keeps its current content until a later tick.
        /// </summary>
        void OnEnable()
        {
            _nextHint = Time.time + HINT_TIME;
            if (presenter != null)
            {
                presenter.UpdateHintTexture();
            }
        }

        void Update()
        {
            if (Time.time > _nextHint)
            {
                _nextHint = Time.time + HINT_TIME;
                if (presenter != null)
                {
                    presenter.UpdateHintTexture();
                }
            }
        }
    }
    #endregion
}
