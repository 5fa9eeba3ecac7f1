using System;
using System.Collections;
using System.Collections.Generic;
using Svelto.Command;
using Svelto.IoC;
using Svelto.ServiceLayer;
using Svelto.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Knows which world (login, mothership, planet) is running and with which settings, and switches
/// between them by loading the scene after the switch tasks have run.
/// </summary>
public sealed class WorldSwitching : IDispatchWorldSwitching
{
	public const string MOTHERSHIP_SCENE = "RC_Mothership";

	static GameState _gameState = GameState.Login;
	static bool _isMultiplayer;
	static bool _isRanked;
	static GameModeType _gameModeType = GameModeType.Normal;
	static uint _gameTier;
	static string _singleplayerMapName;

	public static bool isMothership
	{
		get { return _gameState == GameState.Mothership; }
	}

	public float worldSwitchTime;

	[Inject]
	internal IServiceRequestFactory serviceFactory { private get; set; }

	[Inject]
	internal ICommandFactory commandFactory { private get; set; }

	public ParallelTaskCollection OnWorldIsSwitching { get; private set; }
	public SerialTaskCollection OnBeforeWorldIsSwitching { get; private set; }

	public event Action OnStartWorldSwitch;
	public event Action OnWorldSwitchStarting;
	public event Action<bool> OnWorldJustSwitched;

	public WorldSwitching()
	{
		OnWorldIsSwitching = new ParallelTaskCollection();
		OnBeforeWorldIsSwitching = new SerialTaskCollection();
	}

	public static void SubmitGameState(GameState gameState)
	{
		_gameState = gameState;
	}

	public static GameState GetGameState()
	{
		return _gameState;
	}

	public static void SubmitSingleplayerMapName(string mapName)
	{
		_singleplayerMapName = mapName;
	}

	public static bool IsMultiplayer()
	{
		return _isMultiplayer;
	}

	public static bool IsSingleplayer()
	{
		return !_isMultiplayer;
	}

	public static bool IsRanked()
	{
		return _isRanked;
	}

	public static bool IsBossBattle()
	{
		return _gameModeType == GameModeType.Boss || _gameModeType == GameModeType.MegaBoss;
	}

	public static uint GetGameTier()
	{
		return _gameTier;
	}

	public static GameModeType GetGameModeType()
	{
		return _gameModeType;
	}

	/// <summary>
	/// Called once the mothership scene has built its context.
	/// </summary>
	public void StartMothership()
	{
		_gameState = GameState.Mothership;
		OnWorldJustSwitched?.Invoke(true);
	}

	/// <summary>
	/// Called once the planet scene has spawned the local machine.
	/// </summary>
	public void StartPlanet()
	{
		OnWorldJustSwitched?.Invoke(false);
	}

	public IEnumerator SwitchToMothership(bool fromPlanet)
	{
		return SwitchWorld(MOTHERSHIP_SCENE);
	}

	internal IEnumerator SwitchToPlanet(SwitchWorldDependency dependency)
	{
		SetPlanetSettings(true, dependency.isRanked, dependency.gameModeType, dependency.gameTier);
		return SwitchWorld(dependency.planetToLoad);
	}

	public IEnumerator SwitchToPlanetSinglePlayer(uint tier)
	{
		SetPlanetSettings(false, false, GameModeType.Normal, tier);
		return SwitchWorld(SingleplayerMap());
	}

	/// <summary>
	/// The sandbox plays the player's own robot on the practice planet: the practice command saves, registers him as
	/// the local player (whose tier the planet takes) and switches.
	/// </summary>
	public IEnumerator SwitchToPlanetSandbox()
	{
		commandFactory.Build<Mothership.SwitchToSinglePlayerPlanetCommand>(this).Execute();
		yield break;
	}

	static void SetPlanetSettings(bool multiplayer, bool ranked, GameModeType gameModeType, uint tier)
	{
		_isMultiplayer = multiplayer;
		_isRanked = ranked;
		_gameModeType = gameModeType;
		_gameTier = tier;
	}

	static string SingleplayerMap()
	{
		if (string.IsNullOrEmpty(_singleplayerMapName))
			return CustomMaps.VanillaMaps[1];

		return _singleplayerMapName;
	}

	IEnumerator SwitchWorld(string sceneName)
	{
		FrameworkInfo.isWorldSwitching = true;

		OnWorldSwitchStarting?.Invoke();
		OnStartWorldSwitch?.Invoke();

		yield return OnBeforeWorldIsSwitching;
		yield return OnWorldIsSwitching;

		// A planet reads the overclocker levels from the cache only (LoadOverclockerLevelDataFromCacheRequest), so it is
		// brought up to date first; a failure shows the service error, whose retry completes the switch.
		if (sceneName != MOTHERSHIP_SCENE)
		{
			IDownloadOverclockerLevelDataRequest download = serviceFactory.Create<IDownloadOverclockerLevelDataRequest>();
			download.SetAnswer(new ServiceAnswer<Dictionary<uint, OverclockerLevelData>>(levels => { }, ErrorWindow.ShowStandardErrorWindow));
			download.Execute();
			while (!download.isDone)
				yield return null;
		}

		// The mothership takes the local data over each time it is built (its managers clear what they take).
		if (sceneName == MOTHERSHIP_SCENE)
			yield return InitialiseAndLoadLevel.LoadLocalData();

		float timeLeft = worldSwitchTime;
		while ((timeLeft -= Time.deltaTime) > 0f)
			yield return null;

		if (sceneName != MOTHERSHIP_SCENE)
			LobbyClientUnity.levelToEnter = sceneName;

		SceneManager.LoadScene(sceneName);
	}
}
