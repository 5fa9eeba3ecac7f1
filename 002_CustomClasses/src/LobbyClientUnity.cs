/*
 * Holds process-wide static state for the current battle: the battle option flags, the game server
 * address, and the roster of expected players, kept both as a list in insertion order and as a
 * dictionary keyed by upper-cased player name. InitiateReplayRecording copies the flags and each
 * player's raw bytes into a replay. InitiateReplayPlayback reverses this: it sets playback status,
 * restores the flags, rebuilds the roster through ClearPlayers, OnGameStart and AddPlayer, then
 * calls the lobby's EnterGame. Query methods look players up by upper-cased name and mostly turn a
 * missing player or machine into a fallback value. Machine index 0 means the main robot; index n
 * of 1 or more reads alternativeMachines[n - 1].
 */
using System;
using System.Collections.Generic;
using Simulation;
using UnityEngine.Assertions;

internal static class LobbyClientUnity
{
    /// <summary>
    /// Team 0 counts as boss only in a boss battle (see GetAmIBoss); GetMyTeam also returns 0 when
    /// the local player is not in the roster.
    /// </summary>
    internal const int BOSS_TEAM = 0;
    /// <summary>
    /// Returned by both platoon lookups when the name is not found.
    /// </summary>
    internal const int NO_PLATOON_ID = 255;
    /// <summary>
    /// This team id marks the boss in GetAmIBoss whatever the battle type.
    /// </summary>
    private const int COMPETITIVE_BOSS_TEAM = 250;

    /// <summary>
    /// Set only by AddPlayer when a name matches PlayerName ignoring case, and reset to null by
    /// ClearPlayers; LocalPlayerHasMedicBot needs it set.
    /// </summary>
    internal static LobbyServiceLayer.PlayerDataDependency me { get; private set; }

    public static string ipAddress = string.Empty;
    /// <summary>
    /// -1 means no game server port has been received yet; ProcessEnterGame in LobbyClientUnityTest
    /// overwrites both fields.
    /// </summary>
    public static int port = -1;
    public static string levelToEnter;
    /// <summary>
    /// During playback this returns the recorded local player's name, so AddPlayer and the "my"
    /// lookups resolve to that player and not to the person watching.
    /// </summary>
    public static string PlayerName => CustomClasses.ReplaySystem.ReplayManager.Status == CustomClasses.ReplaySystem.ReplayStatus.Playback ? _replayPlayerName : PlayerIOUtility.Instance.MyPlayerName;
    public static bool isHalloweenBattle = false;

    public static bool nightBattle = false;

    // by default spotting enabled to true
    public static bool spottingEnabled = true;

    // radar system by default true
    public static bool radarSystemEnabled = true;

    public static bool isAprilFools = false;

    /// <summary>
    /// Only the list feeds the counts, tier bounds, team set and recording; name lookups go through
    /// the dictionary.
    /// </summary>
    private static List<LobbyServiceLayer.PlayerDataDependency> _expectedPlayers = new List<LobbyServiceLayer.PlayerDataDependency>();
    private static Dictionary<string, LobbyServiceLayer.PlayerDataDependency> _expectedPlayersDict = new Dictionary<string, LobbyServiceLayer.PlayerDataDependency>();

    /// <summary>
    /// Filled only by InitiateReplayPlayback; null until then.
    /// </summary>
    private static string _replayPlayerName = null;

    /// <summary>
    /// Marks the replay as recording and stores the battle settings and the players' data in it.
    /// </summary>
    /// <param name="replay"></param>
    internal static void InitiateReplayRecording(CustomClasses.ReplaySystem.Replay replay)
    {
        CustomClasses.ReplaySystem.ReplayMetadata replayMetadata = replay.GetMetadata();

        // Only Playback changes what PlayerName returns, so the live name is still used while
        // recording.
        CustomClasses.ReplaySystem.ReplayManager.SubmitStatus(CustomClasses.ReplaySystem.ReplayStatus.Recording);

        //Add all the metadata of a replay
        replayMetadata.SetBool("ranked", WorldSwitching.IsRanked());
        // The tier is narrowed to a byte, so values above 255 wrap, e.g. 300 is stored as 44.
        replayMetadata.SetByte("tier", (byte)WorldSwitching.GetGameTier());
        replayMetadata.SetString("map", LobbyClientUnity.levelToEnter);
        // Read back in playback into _replayPlayerName, which PlayerName then returns.
        replayMetadata.SetString("localPlayer", PlayerIOUtility.Instance.MyPlayerName);
        replayMetadata.SetBool("mp", WorldSwitching.IsMultiplayer());
        // Saved as a plain int; playback reads it back only for the moderator debug log.
        replayMetadata.SetInt(CustomClasses.ReplaySystem.ReplayStatic.SeasonHolidayType, (int) CustomClasses.Seasonal.SeasonalContent.HolidayType);
        replayMetadata.SetBool("night", LobbyClientUnity.nightBattle);
        replayMetadata.SetBool("spot", LobbyClientUnity.spottingEnabled);
        replayMetadata.SetBool("radar", LobbyClientUnity.radarSystemEnabled);
        replayMetadata.SetBool("halloween", LobbyClientUnity.isHalloweenBattle);
        replayMetadata.SetBool("aprilFools", LobbyClientUnity.isAprilFools);
        // Only the flag is saved; playback does not restore the machine array.
        replayMetadata.SetBool("multibots", MachineSwitcherInfo.Enabled);

        //Load all of the player data in their binary form
        foreach (LobbyServiceLayer.PlayerDataDependency player in _expectedPlayers)
        {
            // These bytes are what playback passes to the PlayerDataDependency(byte[]) constructor
            // to rebuild each player.
            replay.playersData.Add(player.rawDataForReplay);
            player.rawDataForReplay = null; //Clear them out out for the next battle
        }

        //Save the data for the fusion tower / team reactor in battle arenas, so the model works in replays
        if (GameModeUtil.IsBattleArenaStyle(replayMetadata.gamemode))
        {
            Utility.Console.Log("Saving replay structure data");

            // Playback hands these two models to lobby.SetTeamBaseModel and SetFusionTowerModel.
            replay.fusionTowerModel = LobbyServiceLayer.CacheDTO.fusionTowerModel;
            replay.teamBaseModel = LobbyServiceLayer.CacheDTO.teamBaseModel;
        }
    }

    internal static void InitiateReplayPlayback(CustomClasses.ReplaySystem.Replay replay, LobbyClientEditModeUnity lobby)
    {
        CustomClasses.ReplaySystem.ReplayMetadata replayMetadata = replay.GetMetadata();

        // Set before any AddPlayer call below, so PlayerName already returns the recorded name
        // when the roster is rebuilt.
        CustomClasses.ReplaySystem.ReplayManager.SubmitStatus(CustomClasses.ReplaySystem.ReplayStatus.Playback);

        //Load back all of the metadata of a replay
        bool isRanked = replayMetadata.GetBool("ranked", false, true);
        // Falls back to tier 10 when the key is missing.
        uint tier = replayMetadata.GetByte("tier", 10, true);
        LobbyClientUnity.levelToEnter = replayMetadata.GetString("map", "", true);
        _replayPlayerName = replayMetadata.GetString("localPlayer", "", true);
        LobbyClientUnity.nightBattle = replayMetadata.GetBool("night", false, true);
        // The true defaults match the field initialisers for spotting and radar.
        LobbyClientUnity.spottingEnabled = replayMetadata.GetBool("spot", true, true);
        LobbyClientUnity.radarSystemEnabled = replayMetadata.GetBool("radar", true, true);
        LobbyClientUnity.isHalloweenBattle = replayMetadata.GetBool("halloween", false, true);
        LobbyClientUnity.isAprilFools = replayMetadata.GetBool("aprilFools", false, true);

        var isMultibots = replayMetadata.GetBool("multibots", false, true);
        if (isMultibots)
        {
            //The array is never used in replays, so unless that changes, you can pass any array.
            MachineSwitcherInfo.SubmitData(true, new int[1]);
        }
        else
        {
            MachineSwitcherInfo.SubmitData(false, null);
        }

        // A fixed BlinkData is submitted for each playback; nothing about it comes from the
        // replay.
        ARBlinkDataContainer.Submit(new BlinkData(false, 0, 20, 3.2F));

        //-------------------DEBUG-SERVER-SIDE-INFORMATION----------
        if (CustomClasses.ModerationData.IsMod)
        {
            // Both times default to -1 when absent, so estLength is 0 if both are missing.
            float gameStartTime = replayMetadata.GetFloat(CustomClasses.ReplaySystem.ReplayStatic.GameStartNetTime, -1, false);
            float gameEndTime = replayMetadata.GetFloat(CustomClasses.ReplaySystem.ReplayStatic.GameEndNetTime, -1, false);
            float estLength = gameEndTime - gameStartTime;
            Utility.Console.SystemLog("REPLAY INFO FOR DEBUGGING");
            Utility.Console.SystemLog(string.Format("Decreased quality of far away players: {0}", replayMetadata.GetBool(CustomClasses.ReplaySystem.ReplayStatic.BoolDecreaseFarawayPlayerQuality, false, false)));
            Utility.Console.SystemLog(string.Format("Recorded in quality: {0}", replayMetadata.GetInt(CustomClasses.ReplaySystem.ReplayStatic.IntegerQualityLevel, -1, false)));
            Utility.Console.SystemLog(string.Format("NetworkTime at start: {0:F4}", gameStartTime));
            Utility.Console.SystemLog(string.Format("NetworkTime at end: {0:F4}", gameEndTime));
            // Example: start 12.5 and end 612.5 give 600.0000s, or 10.00 minutes.
            Utility.Console.SystemLog(string.Format("That means battle lasted approx: {0:F4}s (or {1:F2} minutes)", estLength, estLength / 60));
            //Get the int, convert it to an enum
            int recordedSeasonHolidayType = replayMetadata.GetInt(CustomClasses.ReplaySystem.ReplayStatic.SeasonHolidayType, 0, false);
            Utility.Console.SystemLog(string.Format("Recorded on season holiday type: {0} (int: {1})", (CustomClasses.Seasonal.SeasonalHolidayType)recordedSeasonHolidayType, recordedSeasonHolidayType));
        }
        
        // Clears any roster left from an earlier battle and resets the start timestamps before the
        // recorded players are added.
        ClearPlayers();
        OnGameStart();

        //Populate the player list with the data stored in the replay
        foreach (byte[] data in replay.playersData)
        {
            LobbyServiceLayer.PlayerDataDependency player = new LobbyServiceLayer.PlayerDataDependency(data);
            // The player whose name matches _replayPlayerName becomes me here.
            LobbyClientUnity.AddPlayer(player);
        }

        //Submit a copy of the dictionary
        LobbyServiceLayer.CacheDTO.expectedPlayerList = new Dictionary<string, LobbyServiceLayer.PlayerDataDependency>(_expectedPlayersDict);

        //Load the teambase/interiortower
        if (GameModeUtil.IsBattleArenaStyle(replayMetadata.gamemode))
        {
            Utility.Console.Log("Submitting replay Tower and Reactor models");

            lobby.SetTeamBaseModel(replay.teamBaseModel);
            lobby.SetFusionTowerModel(replay.fusionTowerModel);
        }

        // Enters with host "localhost" and port 0, the restored flags and the recorded tier.
        lobby.EnterGame("localhost", 0, levelToEnter, nightBattle, isHalloweenBattle, radarSystemEnabled, spottingEnabled, isRanked, isAprilFools, replayMetadata.gamemode, tier);
    }

    public static void AddPlayer(LobbyServiceLayer.PlayerDataDependency newPlayer)
    {
        // The match ignores case, while the dictionary key below is made with ToUpper, so lookups
        // must upper-case the name too.
        if (newPlayer.playerName.Equals(PlayerName, StringComparison.OrdinalIgnoreCase))
        {
            me = newPlayer;
        }

        _expectedPlayers.Add(newPlayer);
        // A second player whose upper-cased name is already a key makes Dictionary.Add throw,
        // after the list entry above has been appended.
        _expectedPlayersDict.Add(newPlayer.playerName.ToUpper(), newPlayer);
    }

    /// <summary>
    /// Keyed by aiName, not by aiPlayer.playerName, and never sets me; on a repeated name the
    /// dictionary entry is replaced but the list keeps the first object, so list-based methods
    /// still see the earlier player.
    /// </summary>
    public static void AddAIPlayer(LobbyServiceLayer.PlayerDataDependency aiPlayer, string aiName)
    {
        if (!_expectedPlayersDict.ContainsKey(aiName.ToUpper()))
        {
            _expectedPlayers.Add(aiPlayer);
        }
        _expectedPlayersDict[aiName.ToUpper()] = aiPlayer;
    }

    public static void ClearPlayers()
    {
        me = null;
        _expectedPlayers.Clear();
        _expectedPlayersDict.Clear();
    }

    /// <summary>
    /// Counts list entries, so an AI name added twice through AddAIPlayer counts once.
    /// </summary>
    public static int CountPlayers()
    {
        return _expectedPlayers.Count;
    }

    /// <summary>
    /// Sums robotCount over the list, e.g. players with 1, 2 and 3 robots give 6.
    /// </summary>
    public static int CountTotalMachines()
    {
        int total = 0;
        for(int i = 0; i < _expectedPlayers.Count; i++)
        {
            total += _expectedPlayers[i].robotCount;
        }
        return total;
    }

    public static int CountTotalCubes()
    {
        int cubes = 0;
        for (int playerIdx = 0; playerIdx < _expectedPlayers.Count; playerIdx++)
        {
            LobbyServiceLayer.PlayerDataDependency player = _expectedPlayers[playerIdx];
            for (int machineIdx = 0; machineIdx < player.robotCount; machineIdx++)
            {
                // Builds a new MachineModel for every machine; if GetPlayerMachine returns null,
                // the .DTO access throws.
                cubes += GetPlayerMachine(player.playerName, machineIdx).DTO.Count;
            }
        }
        return cubes;
    }

    /// <summary>
    /// Returns the field itself, so a caller that changes the list changes the roster that the
    /// counts and recording use.
    /// </summary>
    public static List<LobbyServiceLayer.PlayerDataDependency> GetPlayersAsList()
    {
        return _expectedPlayers;
    }

    public static int GetMyTeam()
    {
        string name = PlayerName;
        Assert.IsFalse(string.IsNullOrEmpty(name));
        try
        {
            // Any exception, including a missing key, is caught and yields team 0.
            int id = _expectedPlayersDict[name.ToUpper()].teamId;
            return id;
        }
        catch
        {
            return 0;
        }
    }

    public static bool GetAmIBoss()
    {
        // && binds before ||, so this is (team 0 and a boss battle) or team 250; GetMyTeam runs
        // twice.
        return GetMyTeam() == BOSS_TEAM && WorldSwitching.IsBossBattle() || GetMyTeam() == COMPETITIVE_BOSS_TEAM;
    }

    public static LobbyServiceLayer.PlayerDataDependency GetPlayer(string playername)
    {
        // The name is used as given, with no upper-casing, and a missing key throws
        // KeyNotFoundException.
        return _expectedPlayersDict[playername];
    }

    public static MachineModel GetPlayerMachine(string playerName, int idx)
    {
        Assert.IsFalse(string.IsNullOrEmpty(playerName));
        try
        {
            if (idx == 0)
            {
                // A new MachineModel is built from robotData on every call.
                return new MachineModel(_expectedPlayersDict[playerName.ToUpper()].robotData);
            }
            else
            {
                // Example: idx 2 reads alternativeMachines[1]; a negative or too large idx is
                // caught below, logged, and yields null.
                return new MachineModel(_expectedPlayersDict[playerName.ToUpper()].alternativeMachines[idx - 1].robotData);
            }
        }
        catch (Exception ex)
        {
            Utility.Console.LogError(ex);
            return null;
        }
    }

    public static string GetPlayerRobotName(string playerName, int idx)
    {
        Assert.IsFalse(string.IsNullOrEmpty(playerName));
        try
        {
            if (idx == 0)
            {
                return _expectedPlayersDict[playerName.ToUpper()].robotName;
            }
            else
            {
                return _expectedPlayersDict[playerName.ToUpper()].alternativeMachines[idx - 1].robotName;
            }
        }
        catch (Exception ex)
        {
            Utility.Console.LogError(ex);
            // Example fallback for idx 2: "missingrobotname2".
            return "missingrobotname" + idx;
        }
    }

    public static int GetTeamId(string name)
    {
        try
        {
            // A null name throws inside the try and yields -1, as does a name not in the roster;
            // GetMyTeam uses 0 for the same case.
            int id = _expectedPlayersDict[name.ToUpper()].teamId;
            return id;
        }
        catch
        {
            return -1;
        }
    }

    public static HashSet<int> GetAllTeams()
    {
        // Distinct team ids from the list; empty when there are no players.
        var returnSet = new HashSet<int>();
        foreach (LobbyServiceLayer.PlayerDataDependency playerData in _expectedPlayers)
        {
            if (!returnSet.Contains(playerData.teamId))
            {
                returnSet.Add(playerData.teamId);
            }
        }
        return returnSet;
    }

    public static uint GetMinTierPlayer()
    {
        // Returns uint.MaxValue when the roster is empty; tiers 3 and 5 give 3.
        uint minTier = uint.MaxValue;
        foreach (LobbyServiceLayer.PlayerDataDependency player in _expectedPlayers)
        {
            if (player.tier < minTier)
            {
                minTier = player.tier;
            }
        }
        return minTier;
    }

    public static uint GetMaxTierPlayer()
    {
        // Returns 0 when the roster is empty; tiers 3 and 5 give 5.
        uint maxTier = 0;
        foreach (LobbyServiceLayer.PlayerDataDependency player in _expectedPlayers)
        {
            if (player.tier > maxTier)
            {
                maxTier = player.tier;
            }
        }
        return maxTier;
    }

    public static uint GetMyTier()
    {
        string name = PlayerName;
        Assert.IsFalse(string.IsNullOrEmpty(name));
        try
        {
            uint tier = _expectedPlayersDict[name.ToUpper()].tier;
            return tier;
        }
        catch
        {
            // 0 when the local player is not in the roster.
            return 0;
        }
    }

    public static int GetMyPlatoonId()
    {
        string name = PlayerName;
        Assert.IsFalse(string.IsNullOrEmpty(name));
        try
        {
            int id = _expectedPlayersDict[name.ToUpper()].platoonId;
            return id;
        }
        catch
        {
            return NO_PLATOON_ID;
        }
    }

    public static int GetPlatoonId(string name)
    {
        try
        {
            // NO_PLATOON_ID when the name is missing or null.
            int id = _expectedPlayersDict[name.ToUpper()].platoonId;
            return id;
        }
        catch
        {
            return NO_PLATOON_ID;
        }
    }

    public static WeaponCategory GetWeaponCategory(string playerName, int machineId)
    {
        Assert.IsFalse(string.IsNullOrEmpty(playerName));
        try
        {
            if (machineId == 0)
            {
                return _expectedPlayersDict[playerName.ToUpper()].weaponCategory;
            }
            else
            {
                // Indexing follows GetPlayerMachine; a missing player or bad index yields
                // NotAWeapon.
                return _expectedPlayersDict[playerName.ToUpper()].alternativeMachines[machineId - 1].weaponCategory;
            }
        }
        catch
        {
            return WeaponCategory.NotAWeapon;
        }
    }

    public static uint GetArmourTier(string playerName)
    {
        Assert.IsFalse(string.IsNullOrEmpty(playerName));
        try
        {
            // Read from the player entry only; there is no per-machine armour tier here.
            uint armourTier = _expectedPlayersDict[playerName.ToUpper()].armourTier;
            return armourTier;
        }
        catch
        {
            return 0;
        }
    }

    public static RobotClass GetRobotClass(string playerName, int machineId)
    {
        Assert.IsFalse(string.IsNullOrEmpty(playerName));
        try
        {
            if (machineId == 0)
            {
                return _expectedPlayersDict[playerName.ToUpper()].robotClass;
            }
            else
            {
                // A missing player or bad index yields RobotClass.unknown.
                return _expectedPlayersDict[playerName.ToUpper()].alternativeMachines[machineId - 1].robotClass;
            }
        }
        catch
        {
            return RobotClass.unknown;
        }
    }

    public static bool LocalPlayerHasMedicBot()
    {
        bool result = false;

        // Needs me to be set and its alternativeMachines to be non-null; otherwise a
        // NullReferenceException is thrown.
        if (me.weaponCategory == WeaponCategory.NanoBeam)
        {
            result = true;
        }
        else
        {
            // Reached only when the main robot is not a NanoBeam; stops at the first alternative
            // that is.
            for (int i = 0; i < me.alternativeMachines.Length; i++)
            {
                LobbyServiceLayer.AlternativeMachineData altMachine = me.alternativeMachines[i];
                if (altMachine.weaponCategory == WeaponCategory.NanoBeam)
                {
                    result = true;
                    break;
                }
            }
        }

        return result;
    }

    public static void OnGameStart()
    {
        // Only resets the start timestamps; the roster and flags are left unchanged.
        ResetTimer();
    }

    public static void OnSingleplayerGameStart()
    {
        isHalloweenBattle = CustomClasses.Seasonal.SeasonalContent.IsHalloween(CustomClasses.Seasonal.SeasonalContent.HolidayType);
        // A Halloween holiday forces night; otherwise the practice config decides. isAprilFools is
        // not touched here.
        nightBattle = isHalloweenBattle || Config.Current.PracticeMode.IsNight;
        spottingEnabled = true;
        radarSystemEnabled = true;
    }

    /// <summary>
    /// Start at class load time until ResetTimer runs.
    /// </summary>
    internal static System.DateTime gameStartTimeUtc { get; private set; } = System.DateTime.UtcNow;
    internal static System.DateTime gameStartTime { get; private set; } = System.DateTime.Now;

    private static void ResetTimer()
    {
        // The two values come from separate clock reads, so they may differ slightly beyond the
        // time zone offset.
        gameStartTimeUtc = System.DateTime.UtcNow;
        gameStartTime = System.DateTime.Now;
    }

    [Obsolete("Use NetworkTime.FloatTime instead")]
    public static float GetSecondsSinceGameStarted()
    {
        // Returns network time as it stands, not seconds since gameStartTime.
        return NetworkTime.FloatTime;
    }
}
