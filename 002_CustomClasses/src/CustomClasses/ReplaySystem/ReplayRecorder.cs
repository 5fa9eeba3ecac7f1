/*
 * Loads and plays back replay files, and records the running match into a replay file.
 * ReplayManager scans the command line once and loads the file. It checks the header and versions
 * in a metadata-only pass, then deserializes the rest. It waits for any dialog to close before
 * starting playback and setting ReplayToPlay. ReplayRecorder creates its Replay in
 * OnFrameworkInitialized. It stamps events and remote player motion with the injected ticker's
 * tick and thins motion of distant players. On framework destruction it fills in metadata and
 * writes the file. Its recording methods need that Replay to exist first.
 */
#define DBC_CHECK_ALL

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CustomClasses.ReplaySystem.Events;
using CustomClasses.Utils;
using DesignByContract;
using Framework.Tick;
using Simulation;
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;

namespace CustomClasses.ReplaySystem
{
    public class ReplayManager
    {
        /// <summary>
        /// Set only through SubmitStatus, which also logs each change.
        /// </summary>
        public static ReplayStatus Status { get; private set; }

        /// <summary>
        /// Assigned only after playback has been initiated at the end of StartPlaybackTask.
        /// </summary>
        internal static Replay ReplayToPlay;

        /// <summary>
        /// Static, so the command-line scan happens once per process, however many times and on
        /// whichever instances OnMothershipLoaded runs.
        /// </summary>
        private static bool _cmdLineFinished = false;

        internal static void SubmitStatus(ReplayStatus status)
        {
            Utility.Console.SystemLog($"[ReplayStatus] submitted status: {status}");
            Status = status;
        }

        [Inject(true)] private LobbyClientEditModeUnity lobby { get; set; }
        [Inject(true)] private GenericInfoDisplay infoDisplay { get; set; }

        /// <summary>
        /// Plays the first argument ending in .rc15replay in any letter case. willPlayReplay
        /// becomes true only if PlayReplay returns without throwing; load failures are caught and
        /// logged, leaving it false.
        /// </summary>
        internal void OnMothershipLoaded(out bool willPlayReplay)
        {
            willPlayReplay = false;

            if (_cmdLineFinished) return;

            try
            {
                // Marked before the scan, so a failing load is not retried on the next call.
                _cmdLineFinished = true;

                Utility.Console.SystemLog("[ReplayManager] Looking for command line replay to play");
                var cmdLineArgs = Environment.GetCommandLineArgs();

                foreach (var arg in cmdLineArgs)
                {
                    if (!arg.EndsWithIgnoreCase(".".FastConcat("rc15replay"))) continue;

                    Utility.Console.SystemLog("[ReplayManager] Found command line replay: " + arg);
                    PlayReplay(arg);
                    willPlayReplay = true;

                    return;
                }

                Utility.Console.SystemLog("[ReplayManager] Command line replay not found - not playing");
            }
            catch (Exception e)
            {
                Utility.Console.LogError(e);
            }
        }

        /// <summary>
        /// LoadAndValidate throws on a missing, non-replay or corrupted file, so no playback task
        /// starts in those cases; otherwise playback starts asynchronously on the TaskRunner.
        /// </summary>
        internal void PlayReplay(string replayPath)
        {
            Replay replay = LoadAndValidate(replayPath);
            TaskRunner.Instance.Run(StartPlaybackTask(replay));
        }

        /// <summary>
        /// Deserializes in two passes: metadata only first, so header and version problems can be
        /// reported, then the full replay. Each failure shows a dialog before throwing, except a
        /// missing file, which throws FileNotFoundException with no dialog.
        /// </summary>
        private Replay LoadAndValidate(string path)
        {
            byte[] data = LoadDataFromPath(path);
            Replay replay = new Replay();

            // A header exception means the data is not a replay; any other failure here counts as
            // corrupted metadata. Both are rethrown wrapped.
            try { replay.DeserializeMetadataOnly(data); }
            catch (ReplayHeaderException ex) {
                DisplayError(StringCode.REPLAY_LOAD_ERROR_NOTREPLAY);
                throw new ReplayHeaderException("The file is not a replay file", ex);
            } 
            catch (Exception ex2)
            {
                DisplayError(StringCode.REPLAY_META_CORRUPTED);
                throw new CorruptedReplayException("Failed to deserialize metadata", ex2);
            }            

            ReplayMetadata metadata = replay.GetMetadata();
            // Set before the full Deserialize below, so it is already in place while the rest of
            // the data is read.
            ReplayStatic.CompatibilityGameVersion = metadata.gameVersion;

            // Accepts replays from 6420 down to two versions older. For example, 6420 gives 0 and
            // 6418 gives 2, both accepted, while 6417 gives 3 and 6421 gives -1, both flagged.
            int gameVersionDiff = 6420 - metadata.gameVersion;

            // Version mismatches only show a dialog and log an error; loading carries on. Because
            // of the else, a replay-system mismatch hides any game-version mismatch.
            if (metadata.replaySystemVersion != 0)
            {
                DisplayError(StringCode.REPLAY_REPLAYSYSTEM_VERSION_MISMATCH);
                Utility.Console.LogError($"Replay system version in replay is {metadata.replaySystemVersion}, your game client's is {0}. May cause errors.");
            }
            else if (gameVersionDiff < 0 || gameVersionDiff >= 3)
            {
                DisplayError(StringCode.REPLAY_GAMEVERSION_MISMATCH);
                Utility.Console.LogError($"Game version: {6420}, replay was recorded in {metadata.gameVersion}");
            }

            // ReplaySilentEventException still returns the replay after a still-watchable notice;
            // other failures throw. The finally block logs the version details either way.
            try { replay.Deserialize(data); }
            catch (ReplaySilentEventException) { DisplayError(StringCode.REPLAY_LOAD_ERROR_STILL_WATCHABLE); }
            catch (Exception ex2)
            {
                DisplayError(StringCode.REPLAY_CORRUPTED);
                throw new CorruptedReplayException("Failed to deserialize replay", ex2);
            }
            finally
            {
                Utility.Console.SystemLog("Replay deserialized. Some info:");
                Utility.Console.SystemLog($"Replay system version in build: {0}, replay was recorded in {metadata.replaySystemVersion}.");
                Utility.Console.SystemLog($"Game version: {6420}, replay was recorded in {metadata.gameVersion}. diff : {gameVersionDiff}");
                Utility.Console.SystemLog($"Replay is from live game server: {metadata.liveServerGame}. Logged-in on live server: {PlayerIOUtility.Instance.isLiveEnvironment}");
            }

            return replay;
        }

        private byte[] LoadDataFromPath(string path)
        {
            if (File.Exists(path)) return File.ReadAllBytes(path);
            else throw new FileNotFoundException("Replay file not found: ".FastConcat(path));
        }

        /// <summary>
        /// Waits 0.1 s, then polls each frame until the info display closes, so any dialog raised
        /// during validation is dismissed before playback is initiated.
        /// </summary>
        internal IEnumerator StartPlaybackTask(Replay replay)
        {
            yield return WaitCache.GetWait(0.1f);

            // Wait until info display is closed
            while (infoDisplay.IsActive()) yield return null;

            Utility.Console.Log("Starting replay playback");
            LobbyClientUnity.InitiateReplayPlayback(replay, this.lobby);

            ReplayToPlay = replay;
        }

        /// <summary>
        /// Shows the title and body looked up for the code, with an OK button whose callback does
        /// nothing.
        /// </summary>
        private void DisplayError(StringCode errorCode)
        {
            infoDisplay.ShowInfoDialogue(new GenericErrorData(
                StringTableBase<StringTable>.Instance.GetTitle(errorCode),
                StringTableBase<StringTable>.Instance.GetBody(errorCode),
                "OK", () => { }));
        }
    }

    /// <summary>
    /// Records the current match around one Replay, which is created in OnFrameworkInitialized and
    /// saved in OnFrameworkDestroyed.
    /// </summary>
    internal class ReplayRecorder : IWaitForFrameworkInitialization, IWaitForFrameworkDestruction, IReplayRecorder
    {
        [Inject(true)] private IReplayTicker replayTicker { get; set; }
        [Inject(true)] private IEntitySystemContext esContext { get; set; }
        [Inject(true)] private ICubeCatalog cubeCatalog { get; set; }
        [Inject(true)] private UsedCubesList usedCubesList { get; set; }
        [Inject(true)] private CameraHelper cameraHelper { get; set; }
        [Inject(true)] private GameStartDispatcher startDispatcher { get; set; }
        [Inject(true)] private BattleEndReporter endDispatcher { get; set; }
        [Inject(true)] private HUDEngine hud { get; set; }


        public bool IsRecording { get { return _isRecording; } }
        public ReplayCameraData CameraData { get { return _camData; } }
        /// <summary>
        /// Dereferences replay, so it can be used only after OnFrameworkInitialized.
        /// </summary>
        public IReplayMetadataRecorder MetadataRecorder { get { return replay.GetMetadata(); } }

        /// <summary>
        /// Starts true; StopRecording sets it false, and nothing in this class sets it true again.
        /// </summary>
        private bool _isRecording = true;
        /// <summary>
        /// The same instance is handed to LocalPlayerRecorder and exposed as CameraData.
        /// </summary>
        private ReplayCameraData _camData = new ReplayCameraData(true);
        /// <summary>
        /// Tick of the last recorded motion sample for each remote player id, used to thin samples
        /// of distant players.
        /// </summary>
        private Dictionary<int, int> _lastTicksRecordedPerRemotePlayer = new Dictionary<int, int>(16);
        private LocalPlayerRecorder _localRecorder;
        private Replay replay;


        public void OnFrameworkInitialized()
        {
            replay = new Replay();
            // For example, a recording tickrate of 25 gives 0.04 s per tick.
            float tickingInterval = (1f / Config.Current.Replays.RecordingTickrate);

            startDispatcher.Register(OnGameStarted);
            endDispatcher.OnBattleEnded += OnGameEnded;
            // Replay and ticker get the same interval, so the ticker's tick numbers and the
            // replay's SecondsToTicks conversion agree.
            replay.SetTickingInterval(tickingInterval);
            replayTicker.SetTickingInterval(tickingInterval);

            LobbyClientUnity.InitiateReplayRecording(replay);

            // The local recorder shares the replay, ticker and camera data, and is added to the
            // entity system context.
            _localRecorder = new LocalPlayerRecorder(replay, replayTicker, _camData);
            esContext.AddComponent(_localRecorder);

            Utility.Console.SystemLog($"[ReplayRecorder] Initialized. Tick Interval: {replay.GetTickingInterval()} ({replay.SecondsToTicks(1)}ticks/1s)");
        }

        private void OnGameStarted()
        {
            // The hint is shown after a one-second delay.
            GameObject hintGameObject = hud.BuildGameObjectHUD(AssetBundleContainer.LoadGameObject("ReplayRecordingStatusHint", "ReplayUI"), true);
            ReplayStatusHint hintBehaviour = hintGameObject.GetComponent<ReplayStatusHint>();

            if (hintBehaviour == null)
            {
                Utility.Console.LogError("ReplayStatusHint behaviour not found on " + hintGameObject.name + ". Will not appear correctly");
                // Returning here also skips stamping GameStartNetTime below.
                return;
            }
            else TaskRunner.Instance.RunWithDelay(hintBehaviour.Show, 1f);

            // Metadata failures are logged rather than allowed to escape the game-start callback.
            try { replay.GetMetadata().SetFloat(ReplayStatic.GameStartNetTime, NetworkTime.FloatTime); }
            catch (Exception e) { Utility.Console.LogError(e); }
        }

        private void OnGameEnded(bool isVictory)
        {
            // SaveReplay keeps the end time stamped here; if this never runs, SaveReplay stamps
            // the time when it saves.
            try { replay.GetMetadata().SetFloat(ReplayStatic.GameEndNetTime, NetworkTime.FloatTime); }
            catch (Exception e) { Utility.Console.LogError(e); }
        }

        public void OnFrameworkDestroyed()
        {
            SaveReplay();
        }

        /// <summary>
        /// Ends recording for good: later RecordEvent and RecordRemotePlayerMotion calls return at
        /// once, and the ticker stops advancing.
        /// </summary>
        public void StopRecording()
        {
            _isRecording = false;
            replayTicker.StopTicking();
        }

        /// <summary>
        /// A non-negative overridePlayTick is used as the play tick as given; the default -1 takes
        /// the ticker's current tick. Errors from recording are logged wrapped in a ReplayException
        /// and not rethrown.
        /// </summary>
        public void RecordEvent(ReplayEvent replayEvent, int overridePlayTick = -1)
        {
            if (!_isRecording) return;

            Check.Require(replayEvent != null, "ReplayEvent is null");

            try
            {
                if (overridePlayTick >= 0) { replayEvent.playTick = overridePlayTick; }
                else { replayEvent.playTick = replayTicker.GetCurrentTick(); }

                replay.RecordEvent(replayEvent);
            }
            catch (Exception e) { Utility.Console.LogError(new ReplayException($"Error recording replay event of type {replayEvent.GetType()}.", e)); }
        }

        /// <summary>
        /// Records a remote player's motion at the current tick. When far-away thinning is enabled,
        /// it skips the sample if the player was sampled too recently for its distance from the
        /// camera.
        /// </summary>
        public void RecordRemotePlayerMotion(int playerId, MachineMotionDependency motion)
        {
            if (!_isRecording) return;
            Check.Require(playerId >= 0, "PlayerID not assigned");
            Check.Require(motion != null, "MachineMotionDependency is null");

            int curTick = replayTicker.GetCurrentTick();

            if (Config.Current.Replays.DecreaseRecordingQualityOfFarAwayPlayers)
            {
                float distance = cameraHelper.GetDistanceFromPointForReplayRecording(motion.rbState.position, 1.1f);

                // Each distance band needs a minimum gap since the last sample: 600 or more needs
                // over 9 ticks, 450 over 7, 365 over 5 and 290 over 3. Nearer players are recorded
                // on every call. For example, at distance 500 with the last sample at tick 100,
                // tick 106 is skipped (gap 6) and tick 108 is recorded (gap 8). A player with no
                // earlier sample is always recorded.
                if (distance >= 600f)
                {
                    int lastTick;
                    if (_lastTicksRecordedPerRemotePlayer.TryGetValue(playerId, out lastTick) && curTick - lastTick <= 9) return;
                }
                else if (distance >= 450f)
                {
                    int lastTick;
                    if (_lastTicksRecordedPerRemotePlayer.TryGetValue(playerId, out lastTick) && curTick - lastTick <= 7) return;
                }
                else if (distance >= 365f)
                {
                    int lastTick;
                    if (_lastTicksRecordedPerRemotePlayer.TryGetValue(playerId, out lastTick) && curTick - lastTick <= 5) return;
                }
                else if (distance >= 290f)
                {
                    int lastTick;
                    if (_lastTicksRecordedPerRemotePlayer.TryGetValue(playerId, out lastTick) && curTick - lastTick <= 3) return;
                }
            }

            // Updated only when a sample is recorded, so skipped calls do not push the next sample
            // further back.
            _lastTicksRecordedPerRemotePlayer[playerId] = curTick;
            replay.RecordRemotePlayerMotion(playerId, curTick, motion);
        }

        /// <summary>
        /// Completes the metadata and writes the replay into a Replays folder beside the game's
        /// data folder; called from OnFrameworkDestroyed.
        /// </summary>
        internal void SaveReplay()
        {
            ReplayMetadata metadata = replay.GetMetadata();

            // An end time is stamped now when the lookup returns -1, the fallback passed for this
            // key.
            if (metadata.GetFloat(ReplayStatic.GameEndNetTime, -1) == -1) { metadata.SetFloat(ReplayStatic.GameEndNetTime, NetworkTime.FloatTime); }

            // Total ticks is the ticker's tick at save time.
            metadata.SetInt(ReplayStatic.IntegerTotalTicks, replayTicker.GetCurrentTick());
            metadata.SetBool(ReplayStatic.BoolDecreaseFarawayPlayerQuality, Config.Current.Replays.DecreaseRecordingQualityOfFarAwayPlayers);
            metadata.SetInt(ReplayStatic.IntegerQualityLevel, QualitySettingsUtility.qualityLevel);

            LobbyServiceLayer.PlayerDataDependency us = LobbyClientUnity.me;
            metadata.SetString("localRobotName", us.robotName);
            metadata.SetInt("localRobotClass", us.robotCount);
            // The unchecked cast keeps only the low 8 bits of the tier.
            metadata.SetByte("playerTier", unchecked((byte)us.tier));

            // A fixed en-US culture and pattern keep the time part of the file name independent of
            // the user's locale.
            string timeString = LobbyClientUnity.gameStartTime.ToString("dd_MM_yyyy-HH-mm-ss", CultureInfo.GetCultureInfo("en-US"));
            string replayFileName = "";
            // The resulting name is <map>_<mode>_<time>_<player>_<robot class>.rc15replay. For
            // example, a Normal game on RC_Planet_Mars_02 gives a name starting
            // TihoniumCanyon_BattleArena_.
            replayFileName = replayFileName
                .FastConcat(GetMapName(LobbyClientUnity.levelToEnter))
                .FastConcat("_", GetGamemodeName(metadata.gamemode))
                .FastConcat("_", timeString)
                .FastConcat("_", PlayerIOUtility.Instance.MyPlayerName)
                .FastConcat("_", us.robotClass.ToString())
                .FastConcat(".", "rc15replay");

            // Cuts Application.dataPath at its last '/', so a data path of …/Build/App_Data yields
            // …/Build/Replays/.
            string tempPath = Application.dataPath.Remove(Application.dataPath.LastIndexOf('/'));
            string directory = tempPath.FastConcat("/", "Replays", "/");
            string fullName = directory.FastConcat(replayFileName);

            if (!Directory.Exists(directory)) { DirectoryUtil.CreateDirectoryAndLog(directory); }

            byte[] data;
            // Serialization receives the used-cubes list and cube catalog along with the recorded
            // data.
            using (new StopwatchUtil("Serializing Replay data")) { data = replay.Serialize(usedCubesList, cubeCatalog); }

            using (new StopwatchUtil("Writing Replay file"))
            {
                // The writer and its file stream are disposed at the end of the using block, which
                // flushes the bytes to disk.
                using (BinaryWriter fileWriter = new BinaryWriter(File.OpenWrite(fullName))) { fileWriter.Write(data); }
            }

            Utility.Console.SystemLog("Total replay size: " + data.Length.ToStringWithSpacing() + "b");

        }

        /// <summary>
        /// Normal and ClassicMode get fixed names; every other mode uses its enum name.
        /// </summary>
        private static string GetGamemodeName(GameModeType gameMode)
        {
            switch (gameMode)
            {
                case GameModeType.Normal:
                    return "BattleArena";
                case GameModeType.ClassicMode:
                    return "Classic";
                default:
                    return gameMode.ToString();
            }
        }
        
        /// <summary>
        /// Maps level scene names to the names used in replay file names. The three Mars_01
        /// variants share one name, and an unknown level logs a warning and keeps its scene name.
        /// </summary>
        private string GetMapName(string name)
        {
            switch (name)
            {
                case "RC_Planet_Neptune_01_CTF":
                    return "GlieseLake";
                case "RC_Planet_Neptune_02_CTF":
                    return "OphiuciusValley";
                case "RC_Planet_Mars_01_CTF":
                case "RC_Planet_Mars_01_Boss":
                case "RC_Planet_Mars_01":
                    return "HellionCrater";
                case "RC_Planet_Mars_02":
                    return "TihoniumCanyon";
                case "RC_Planet_Mars_03":
                    return "TharsisRift";
                case "RC15_Planet_Mars_04":
                    return "MarathonHills";
                default:
                    Utility.Console.LogWarning("GetMapName got no map name for map " + name);
                    return name;
            }
        }
    }
}
