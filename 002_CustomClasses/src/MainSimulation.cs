/*
 * Builds the battle scene's object graph when it is constructed. It resets framework flags, seeds
 * timing, records whether this is a live battle or replay playback, and runs static initialisers.
 * It then fills the container with bindings chosen by single or multiplayer, game mode, replay
 * status, map and config, and registers the resulting objects as tickables, engines and components
 * on the base SystemRoot. The setup steps share `container`, so SetupContainer must run before the
 * network, replay, tickable and entity steps that bind into it or build from it. After the
 * framework starts, OnFrameworkInitialized notifies the container and spawns HUD prefabs; the
 * network starts only when the initial GUI flow calls back into ConnectToGameServer.
 */
using Simulation;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Svelto.Command;
using Svelto.Context;
using Svelto.IoC;
using Svelto.ServiceLayer;
using Framework.ES;
using Framework.Tick;
using SocialServiceLayer;
using CustomClasses;
using CustomClasses.Audio;
using CustomClasses.Cubes;
using CustomClasses.InputSystem;
using CustomClasses.Machine.Icons;
using CustomClasses.Maps;
using CustomClasses.Networking;
using CustomClasses.PowerUps;
using CustomClasses.ReplaySystem;
using CustomClasses.SpawnProtection;
using CustomClasses.SveltoExt;
using CustomClasses.UI;

/// <summary>
/// This is just another composition root
/// Entities created here could exist only in
/// scene where the composition of the scene
/// makes sense.
/// </summary>
class MainSimulation : SystemRoot, IUnityContext, IEntitySystemContext, ICompositionRoot
{
	/// <summary>
	/// Assigned once in SetupContainer; every later setup step, callback and MonoBehaviour hook
	/// reads it, so nothing may touch it before that call.
	/// </summary>
	public IContainer container { get; private set; }

	/// <summary>
	/// Created in SetupContainer and bound as the IGameObjectFactory instance. The same object is
	/// handed to FusionTowerEngine, MaintenanceMode and ErrorWindow, and builds the HUD prefabs.
	/// </summary>
	IGameObjectFactory _gameObjectFactory;
	/// <summary>
	/// Set by InitializeNetwork when the GUI flow asks to connect, and dropped in
	/// OnFrameworkDestroyed.
	/// </summary>
	INetworkInitialisation _network;

	/// <summary>
	/// Maps replay status to a state: Playback gives SimulationReplay; every other status gives
	/// Simulation. It never yields DamageSimulator or any other state.
	/// </summary>
	static GameState ResolveGameState()
	{
		if (ReplayManager.Status == ReplayStatus.Playback)
			return GameState.SimulationReplay;
		
		return GameState.Simulation;
	}

	/// <summary>
	/// Default entry point. A derived class can call the protected constructor with a state that
	/// ResolveGameState cannot produce.
	/// </summary>
	public MainSimulation()
		: this(ResolveGameState())
	{
	}

	/// <summary>
	/// Does the whole scene setup synchronously inside the constructor, before the framework calls
	/// OnFrameworkInitialized.
	/// </summary>
	protected MainSimulation(GameState gameState)
		: base(new UnityTicker())
	{
		// Both flags are cleared for the new scene; OnMonoBehaviourRemoved returns early while
		// isClosing is true, so a stale value would stop components from being removed.
		FrameworkInfo.isClosing = false;
		FrameworkInfo.isWorldSwitching = false;
		// Seeds TimeC with the current frame and fixed deltas so systems built below read valid
		// times. The fixed delta is the value in effect before OnFrameworkInitialized changes it.
		TimeC.OnTick(Time.deltaTime);
		TimeC.OnPhysicsTick(Time.fixedDeltaTime);
		// Submitted before any setup so that WorldSwitching.GetGameState, queried throughout the
		// setup methods, already reports this state.
		WorldSwitching.SubmitGameState(gameState);

		// Only stamped for live battles; during playback the compatibility version is left
		// untouched.
		if (ReplayManager.Status != ReplayStatus.Playback)
			ReplayStatic.CompatibilityGameVersion = 6420;

		Utility.Console.SystemLog("Initializing Simulation");

		// Static helpers are initialised before the container exists, so objects built from it can
		// rely on them.
		InitErrors.Init();
		MainThreadCaller.Init();

		QualitySettingsUtility.Initiate();

		MaterialFixer.Run();

		TeamColourUtility.InitMaterialHandlers();

		// Order matters: network and replay bindings go into the container made by SetupContainer,
		// and SetupTickables builds objects bound by all three earlier calls.
		SetupContainer();
		SetupNetworkContainer();
		SetupReplaySystem();
		SetupTickables();

		// Entity setup comes after tickables and before BuildClasses; BuildClasses eagerly
		// constructs the remaining objects.
		SetupEntitySystem();
		BuildClasses();

		// Forces the UI toggle on and marks it invalid at scene start.
		ToggleUIController.UIEnabled = true;
		ToggleUIController.ForceInvalid = true;
		ParticleTracker.Initiate();
		FogValidator.ValidateFog();

		InitialiseStrings();

		// Shadow type follows the quality level: 0 gives None, 1 to 3 give Hard, 4 and 5 give
		// Soft, and any other level logs an error and falls back to None. For example, level 2
		// gives Hard and level 5 gives Soft. Nothing happens when no sun is found.
		Light sun = GraphicsUtilities.FindSun();
		if (sun != null)
		{
			int qualityLevel = QualitySettings.GetQualityLevel();
			switch (qualityLevel)
			{
				default:
					Utility.Console.LogError(string.Format("Unknown quality level {0}, setting shadows to None", qualityLevel));
					sun.shadows = LightShadows.None;
					break;
				case 0:
					sun.shadows = LightShadows.None;
					break;
				case 1:
				case 2:
				case 3:
					sun.shadows = LightShadows.Hard;
					break;
				case 4:
				case 5:
					// On levels whose name contains "Mars", softness 3.0 is applied only if the
					// sun's shadows were still Hard as the scene set them. The line that follows
					// switches them to Soft in every case.
					if (LobbyClientUnity.levelToEnter.Contains("Mars"))
					{
						if (sun.shadows == LightShadows.Hard)
						{
							sun.shadowSoftness = 3.0f;
						}
					}
					sun.shadows = LightShadows.Soft;
					break;
			}
		}
	}

	/// <summary>
	/// Loads the social error strings once the rest of the setup has finished.
	/// </summary>
	void InitialiseStrings()
	{
		SocialErrors.Init();
	}

	/// <summary>
	/// Override point for a derived root to supply different hooks to the ContextContainer created
	/// in SetupContainer.
	/// </summary>
	protected virtual IContainerHooks SetupContainerHooks()
	{
		return new BaseContainerHooks();
	}

	protected virtual void SetupContainer()
	{		
		// Builds the container over the base class's _processed collection, with the hooks chosen
		// by SetupContainerHooks.
		container = new ContextContainer(this._processed, SetupContainerHooks());

		// Both factories receive this root, so objects they create are reported back through
		// OnMonoBehaviourAdded and get injected.
		ContextMonoBehaviourFactory monoBehaviourFactory = new ContextMonoBehaviourFactory(this);
		_gameObjectFactory = new ContextGameObjectFactory(this);
		container.Bind<IMonoBehaviourFactory>().AsInstance(monoBehaviourFactory);
		container.Bind<IGameObjectFactory>().AsInstance(_gameObjectFactory);
		container.Bind<MapTheater>().AsInstance(new MapTheater());

		// The replay check comes first, so a replay of a multiplayer match still gets
		// ReplayWebStorageRequestFactory. Multiplayer gets WebStorageRequestFactory, and anything
		// else gets the single-player factory.
		if (WorldSwitching.GetGameState() == GameState.SimulationReplay)
			container.Bind<IServiceRequestFactory>().AsSingle<ReplayWebStorageRequestFactory>();
		else if (WorldSwitching.IsMultiplayer())
			container.Bind<IServiceRequestFactory>().AsSingle<WebStorageRequestFactory>();
		else
			container.Bind<IServiceRequestFactory>().AsSingle<SinglePlayerWebStorageRequestFactory>();

		// The root itself and the base tickEngine are exposed so injected objects can register
		// with this context and its ticker.
		container.Bind<IUnityContext>().AsInstance(this);
		container.Bind<IEntitySystemContext>().AsInstance(this);
		container.Bind<ITicker>().AsInstance(tickEngine);
		container.Bind<ICubeCatalog>().AsSingle<CubeCatalog>();
		container.Bind<ISimulationCubeFactory>().AsSingle<SimulationCubeFactory>();
		container.Bind<ICursorMode>().AsSingle<CursorMode>();
		// CommandFactory gets the container itself, so commands it creates can be built from these
		// bindings.
		container.Bind<ICommandFactory>().AsInstance(new CommandFactory(container));
		container.Bind<IDispatchWorldSwitching>().AsSingle<WorldSwitching>();

		container.Bind<IPlayerLevel>().AsSingle<PlayerLevel>();
		container.Bind<IPlayerLevelData>().AsSingle<PlayerLevelData>();
		container.Bind<ITierData>().AsSingle<TierData>();
		container.Bind<ITeleportCooldownController>().AsSingle<TeleportCooldownController>();
		container.Bind<IMachineTeleportAudio>().AsSingle<MachineTeleportAudioFabric>();
		container.Bind<ITotalRPEarned>().AsSingle<TotalRPEarned>();
		container.Bind<IPlayerLevelAdvancementController>().AsSingle<PlayerLevelAdvancementController>();

		container.Bind<LobbyServiceLayer.ILobbyRequestFactory>().AsSingle<LobbyServiceLayer.LobbyRequestFactory>();
		container.Bind<ISocialRequestFactory>().AsSingle<SocialServiceLayer.SocialRequestFactory>();
		container.Bind<Simulation.GUI.IExitPlanetDialogController>().AsSingle<ExitPlanetDialogController>();

		// The spotting implementation follows the lobby flag; SetupTickables and SetupEntitySystem
		// add it as a tickable or component only if the chosen type implements those interfaces.
		if (LobbyClientUnity.spottingEnabled)
			container.Bind<ISpotManager>().AsSingle<SpotManager>();
		else
			container.Bind<ISpotManager>().AsSingle<SpotManagerMock>();

		container.Bind<ICubeDamagePropagator>().AsSingle<CubeDamagePropagator>();
		container.Bind<IWeaponEngine>().AsSingle<WeaponEngine>();

		// Shared self bindings for every mode. SetupNetworkContainer, SetupTickables,
		// SetupEntitySystem and BuildClasses build many of them by concrete type, so removing one
		// here breaks those Build calls.
		container.BindSelf<TimeC>();
		container.BindSelf<QuitListenerManager>();
		container.BindSelf<InputBindingReader>();
		container.BindSelf<HUDWaitTimePresenter>();
		container.BindSelf<CubeCatalog>();
		container.BindSelf<HintSystemController>();
		container.BindSelf<PlayerMachineInfo>();
		container.BindSelf<PlayerMachineBuiltListener>();
		container.BindSelf<DestructionManager>();
		container.BindSelf<DestructionReporter>();
		container.BindSelf<CubeHealingPropagator>();
		container.BindSelf<HealingManager>();
		container.BindSelf<HealingReporter>();
		container.BindSelf<PhysicsActivatorRunner>();
		container.BindSelf<RobotHealthStatus>();
		container.BindSelf<RobotHealthStatusContainer>();
		container.BindSelf<MachineSelfDestructEffect>();
		container.BindSelf<RoboPointAwardManager>();
		container.BindSelf<CubeDamageTracker>();
		container.BindSelf<PremiumMembership>();
		container.BindSelf<MachineSimulationBuilder>();
		container.BindSelf<WorldSwitching>();
		container.BindSelf<InputController>();
		container.BindSelf<GUIInputController>();
		container.BindSelf<CrosshairController>();
		container.BindSelf<ZoomMode>();
		container.BindSelf<DevMessagePresenter>();
		container.BindSelf<PlasmaCannonAudio>();
		container.BindSelf<KillSoundPlayer>();
		container.BindSelf<HUDPlayerIDManager>();
		container.BindSelf<RecordEnterGame>();
		container.BindSelf<CubeRatingData>();
		container.BindSelf<GameObjectPool>();
		container.BindSelf<CustomClasses.Simulation.GameObjectPoolsSim>();
		container.BindSelf<VisibleOnScreenManager>();
		container.BindSelf<BlurEffectController>();
		container.BindSelf<MasterVolumeController>();
		container.BindSelf<CustomClasses.Audio.FabricAudioUpdater>();
		container.BindSelf<MouseSettings>();
		container.BindSelf<WeaponListUtility>();
		container.BindSelf<ProfanityFilter>();
		container.BindSelf<MachineSpawnDispatcher>();
		container.BindSelf<MinimapPresenter>();
		container.BindSelf<EnemyRadarMediator>();
		container.BindSelf<RailGunChargingAudio>();
		container.BindSelf<RailStateGraphicsV2>(); // for ticking
		container.BindSelf<RailStateRemotePlayerManager>();
		container.BindSelf<CubeReceiverManager>();
		container.BindSelf<CubeJammerManager>();
		container.BindSelf<LocalPlayerHealthBarPresenter>();
		container.BindSelf<CeilingHeightManager>();
		container.BindSelf<PlayerAerofoilController>();
		container.BindSelf<LegController>();
		container.BindSelf<RotorController>();
		container.BindSelf<MachinePreloader>();
		container.BindSelf<HealthUpdateManager>();
		container.BindSelf<HARManager>();
		container.BindSelf<HeadLightManager>();
		container.BindSelf<ElectroplatesManager>();
		container.BindSelf<CubeCameraManager>();
		container.BindSelf<VolumeInitializer>();
		container.BindSelf<RemoteClientWeaponFire>();
		container.BindSelf<HitCubesParser>();
		container.BindSelf<HealingEffectsManager>();
		container.BindSelf<HealthTracker>();
		container.BindSelf<WeatherManager>();
		container.BindSelf<SplashDamageUtility>();
		container.BindSelf<TeslaRamManager>();
		container.BindSelf<GameStartDispatcher>();
		container.BindSelf<GroundHeightManager>();
		container.BindSelf<AlignmentRectifierEngine>();
		container.BindSelf<RemoteAlignmentRectifierManager>();
		container.BindSelf<WeaponFireManagerFactory>();
		container.BindSelf<FunctionalCubesManagerFactory>();
		container.BindSelf<StatusEffectHudController>();
		container.BindSelf<MachineIconsDatabase>();
		container.BindSelf<TeleportAnimSystem>();
		container.BindSelf<MapAdditionSpawner>();
		container.BindSelf<BlinkingLights>();
		container.BindSelf<MinimapAimIndicator>();
		container.BindSelf<HealAuraManager>();
		container.BindSelf<OverclockerEffectsManager>();
		container.BindSelf<OverclockerData>();
		container.BindSelf<OverclockerAdvancementManager>();
		container.BindSelf<MachineCpuDataManager>();
		container.BindSelf<OverclockLevelPresenter>();
		container.BindSelf<ScoutingBonusManager>();
		container.BindSelf<FusionShieldsObserver>();
		container.BindSelf<TeamBaseData>();
		container.BindSelf<LocalPlayerDestructionHandler>();
		container.BindSelf<GameStartAudioTrigger>();
		container.BindSelf<HUDEngine>();
		container.BindSelf<CustomClasses.Utils.GUIDrawerEngine>();
		container.BindSelf<SpawnProtectionManager>();

		// Sun flares need the graphics config switch and a battle that is not at night.
		if (Config.Current.Graphics.EnableSunFlares && !LobbyClientUnity.nightBattle)
			container.BindSelf<SimulationSunFlareController>();

		container.BindSelf<CustomClasses.Graphical.SimulationGlobalFogController>();

		// The voiceover manager follows the audio config; SetupTickables ticks it only when the
		// bound type implements ITickable.
		if (Config.Current.Audio.VoiceoverDisabled)
			container.Bind<IVOManager>().AsSingle<VOManagerMock>();
		else
			container.Bind<IVOManager>().AsSingle<VOManager>();

		// Bound under the same flag that SetupEntitySystem checks before building it; otherwise
		// GlobalDragEngine receives null.
		if (ARBlinkDataContainer.IsLogicActive)
		{
			container.BindSelf<ARBlinkData>();
		}

		container.BindSelf<BattleEventStreamManager>();

		// Kill tracking picks its implementation by mode; BuildClasses builds IKillTracker
		// eagerly.
		if (WorldSwitching.IsMultiplayer())
			container.Bind<IKillTracker>().AsSingle<KillTracker>();
		else
			container.Bind<IKillTracker>().AsSingle<KillTrackerSingleplayer>();

		container.BindSelf<FusionTowerEngine>();

		// Multiplayer bindings branch three ways on game mode: deathmatch style, battle arena
		// style, or otherwise the classic style. Each branch binds its own IPauseMenuController
		// and ISpectatorModeActivator.
		if (WorldSwitching.IsMultiplayer())
		{
			container.BindSelf<PowerUpManager>();

			// Respawn presenters exist only in modes with respawns; SetupTickables ticks
			// LocalPlayerRespawnSync under the same test.
			if (GameModeUtil.HasRespawns(WorldSwitching.GetGameModeType()))
			{
				container.BindSelf<SpectatorRespawnHintPresenter>();
				container.BindSelf<ReadyToRespawnPresenter>();
				container.BindSelf<LocalPlayerRespawnSync>();
			}

			// Deathmatch and battle arena share the respawn pause menu but differ in spectator
			// activator; only battle arena gets the team base, supernova, fusion shield and
			// domination objects.
			if (GameModeUtil.IsDeathmatchStyle(WorldSwitching.GetGameModeType()))
			{
				container.Bind<IPauseMenuController>().AsSingle<PauseMenuControllerRespawns>();
				container.Bind<ISpectatorModeActivator>().AsSingle<SpectatorModeActivatorTDM>();
			}
			else if (GameModeUtil.IsBattleArenaStyle(WorldSwitching.GetGameModeType()))
			{
				container.BindSelf<TeamBaseDestructionAudioTrigger>();
				container.BindSelf<SupernovaPlayer>();
				container.Bind<IPauseMenuController>().AsSingle<PauseMenuControllerRespawns>();
				container.Bind<ISpectatorModeActivator>().AsSingle<SpectatorModeActivator>();
				container.BindSelf<NormalModeTeamBaseStatsPresenter>();
				container.BindSelf<FusionShieldActivationAudioPlayer>();
				container.BindSelf<NormalModePreloader>();
				container.BindSelf<ProtonivityHitEffects>();
				container.BindSelf<DominationManager>();
			}
			else
			{
				container.Bind<IPauseMenuController>().AsSingle<PauseMenuControllerClassicMode>();
				container.Bind<ISpectatorModeActivator>().AsSingle<ClassicModeSpectatorModeActivator>();
				container.BindSelf<TeamBaseStatsPresenter>();			
			}

			container.Bind<IRobotNameWriterPresenter>().AsSingle<RobotNameWriterPresenterMultiPlayer>();
			container.Bind<IInitialSimulationGUIFlow>().AsSingle<InitialMultiplayerSimulationGUIFlow>();
			// Replays use the Mothership chat mode while live battles use Simulation mode. Both
			// branches create a command registry over the container.
			if (WorldSwitching.GetGameState() == GameState.SimulationReplay)
			{
				container.Bind<ChatController>().AsInstance(new ChatController(ChatControllerMode.Mothership));
				container.Bind<CustomClasses.ChatCommands.ChatCommandRegistry>().AsInstance(new CustomClasses.ChatCommands.ChatCommandRegistry(container));
			}
			else
			{
				container.Bind<ChatController>().AsInstance(new ChatController(ChatControllerMode.Simulation));
				container.Bind<CustomClasses.ChatCommands.ChatCommandRegistry>().AsInstance(new CustomClasses.ChatCommands.ChatCommandRegistry(container));
			}
			container.Bind<ChatWarningDialogue>().AsInstance(new ChatWarningDialogue());

			// Replays bind the mock weapon-fire sync and replay pause manager, and live
			// multiplayer binds the real sync with PauseManagerMock.
			if (WorldSwitching.GetGameState() == GameState.SimulationReplay)
				container.Bind<IWeaponFireStateSync>().AsSingle<WeaponFireStateSyncMock>();
			else
				container.Bind<IWeaponFireStateSync>().AsSingle<WeaponFireStateSync>();

			if (WorldSwitching.GetGameState() == GameState.SimulationReplay)
				container.Bind<IPauseManager>().AsSingle<PauseManagerMockReplay>();
			else
				container.Bind<IPauseManager>().AsSingle<PauseManagerMock>();

			container.BindSelf<ProtectTeamMateBonusManager>();
			container.BindSelf<DefendTheBaseBonusManager>();
			container.BindSelf<AssistBonusManager>();
			container.BindSelf<HealingAssistBonusManager>();
			container.BindSelf<NetworkInputRecievedManager>();
			container.BindSelf<HealCubesBonusManager>();

			// Classic style adds team base progress and audio GUI; BuildClasses builds
			// TeamBaseAudioGui under the same test.
			if (GameModeUtil.IsClassicStyle(WorldSwitching.GetGameModeType()))
			{
				container.BindSelf<TeamBaseProgressDispatcher>();
				container.BindSelf<TeamBaseAudioGui>();
			}

			// Score handling is bound only for deathmatch style; no other branch binds
			// IScoreMessageHandler or IScoreController.
			if (GameModeUtil.IsDeathmatchStyle(WorldSwitching.GetGameModeType()))
			{
				container.Bind<IScoreMessageHandler>().AsSingle<ScoreMessageHandlerMultiplayer>();
				container.Bind<IScoreController>().AsSingle<ScoreController>();
			}
		}
		else
		{			
			// Single player binds the same interfaces as multiplayer with its own types, and
			// always binds the respawn presenters that multiplayer binds only for respawn modes.
			container.Bind<ChatController>().AsInstance(new ChatController(ChatControllerMode.Mothership));
			container.Bind<CustomClasses.ChatCommands.ChatCommandRegistry>().AsInstance(new CustomClasses.ChatCommands.ChatCommandRegistry(container));
			container.Bind<ChatWarningDialogue>().AsInstance(new ChatWarningDialogue());

			container.Bind<IPauseMenuController>().AsSingle<PauseMenuControllerSinglePlayer>();
			container.Bind<IRobotNameWriterPresenter>().AsSingle<RobotNameWriterPresenterSinglePlayer>();
			container.Bind<IInitialSimulationGUIFlow>().AsSingle<InitialSingleplayerSimulationGUIFlow>();
			container.Bind<ISpectatorModeActivator>().AsSingle<SpectatorModeActivator>();
			container.Bind<IWeaponFireStateSync>().AsSingle<WeaponFireStateSyncMock>();
			container.Bind<IPauseManager>().AsSingle<PauseManagerSP>();

			container.BindSelf<AIManager>();
			container.BindSelf<SinglePlayerRoboPointTracker>();
			container.BindSelf<SinglePlayerBonusManager>();
			container.BindSelf<SinglePlayerRespawner>();
			container.BindSelf<DestroyMachineGameobjectHandler>();
			container.BindSelf<SpectatorRespawnHintPresenter>();
			container.BindSelf<ReadyToRespawnPresenter>();
			container.BindSelf<SingleplayerOverclocker>();
		}

		// Bindings needed in every mode, registered after the mode-specific ones.
		container.BindSelf<GameTimerUpdaterClient>();
		container.BindSelf<IgnoreList>();
		container.BindSelf<ChatDisplay>();
		container.BindSelf<ChatSettings>();
		container.BindSelf<OverclockerLevelObserver>();
		container.BindSelf<MachineRespawner>();
		container.BindSelf<MachineSpawnEffect>();
		container.Bind<ISpawnAudio>().AsSingle<SpawnAudio>();

		container.BindSelf<CustomClasses.Simulation.MachinesContainer>();
		container.BindSelf<CustomClasses.Simulation.RobotSwitching.MachineSwitchDispatcher>();

		container.BindSelf<PlayerWeaponryStatus>();

		// Zoom audio is bound only when the config enables zoom sounds.
		if (Config.Current.Misc.EnableZoomSounds)
			container.BindSelf<ZoomModeAudio>();
	}

	/// <summary>
	/// Binds networking and shared per-battle containers. It must run after SetupContainer because
	/// the live branch builds GameStartDispatcher from the existing bindings.
	/// </summary>
	private void SetupNetworkContainer()
	{
		// Single player and replay playback both get NetworkManagerMock, so only a live
		// multiplayer battle creates the real manager.
		if (!WorldSwitching.IsMultiplayer() || WorldSwitching.GetGameState() == GameState.SimulationReplay)
		{
			container.Bind<INetworkManager>().AsSingle<NetworkManagerMock>();
		}
		else
		{
			// Created directly rather than through AsSingle so it can be given the
			// GameStartDispatcher built from the container.
			NetworkManagerRiptide networkManagerRiptide = new NetworkManagerRiptide(container.Build<GameStartDispatcher>());
			container.Bind<INetworkManager>().AsInstance(networkManagerRiptide);
		}

		// Shared containers for machines, players and weapons, bound in every mode.
		container.BindSelf<DrivingSeatsContainer>();
		container.BindSelf<PlayerKillsContainer>();
		container.BindSelf<PlayerNamesContainer>();
		container.BindSelf<PlayerTeamsContainer>();
		container.BindSelf<LivePlayersContainer>();
		container.BindSelf<MachineInfoContainer>();
		container.BindSelf<MachineRootContainer>();
		container.BindSelf<ManagerContainer>();
		container.BindSelf<RigidbodyDataContainer>();
		container.BindSelf<MachineClusterContainer>();
		container.BindSelf<InputWrapperContainer>();
		container.BindSelf<WeaponsContainer>();
		container.BindSelf<WeaponRaycastContainer>();
		container.BindSelf<NetworkMachineManager>();
		container.BindSelf<RemoteClientHistoryClient>();
		container.BindSelf<DataSenderClient>();
		container.BindSelf<MachineTimeManager>();
		container.BindSelf<GameTimerPresenter>();
		container.BindSelf<LobbyGameStartPresenter>();
		container.BindSelf<NetworkTime>(); // for ticking
		container.BindSelf<NetworkClientPool>();
		container.BindSelf<GameStatsContainer>();
		container.BindSelf<PlayerAttackedTimeContainer>();
		container.BindSelf<TotalPlayerNamesContainer>();
		container.BindSelf<CritHealContainer>();
		container.BindSelf<PlayerMachineGroundedTester>();
		container.BindSelf<PlayerModifierContainer>();
		container.BindSelf<BattleScoreScreenController>();
		container.BindSelf<BattleEndReporter>();
		container.BindSelf<CustomTags>();
		container.BindSelf<SpectateTarget>();
		container.BindSelf<CameraHelper>();

		// Machine sync, remote collision audio and repair zones exist only in multiplayer;
		// SetupTickables ticks the repair zone healer only outside replays.
		if (WorldSwitching.IsMultiplayer())
		{
			container.BindSelf<MachineSyncClient>();
			container.BindSelf<RemoteCollisionAudio>();
			container.BindSelf<CustomClasses.Simulation.RepairZoneManager>();
			container.BindSelf<CustomClasses.Simulation.RepairZoneHealingManager>();
		}

		// The night battle activator is bound only for night battles, the same flag that disables
		// sun flares and god rays.
		if (LobbyClientUnity.nightBattle)
		{
			container.BindSelf<CustomClasses.Maps.NightBattleActivator>();
		}

		// Apply map
		if (LobbyClientUnity.levelToEnter == "RC_Planet_Mars_01_CTF"
			|| LobbyClientUnity.levelToEnter == "RC_Planet_Mars_02"
			|| LobbyClientUnity.levelToEnter == "RC_Planet_Mars_03"
			|| LobbyClientUnity.levelToEnter == "RC_Planet_Neptune_01_CTF"
			|| LobbyClientUnity.levelToEnter == "RC_Planet_Neptune_02_CTF")
		{
			// Bound only for the five listed levels; the comparison is exact, so any other name,
			// even another Mars level, skips map colouring.
			container.BindSelf<CustomClasses.MapObjectColouring>();
		}
	
		// Single player binds mock event managers and server time, plus random spawn points; the
		// multiplayer branch does not bind INetworkEventManagerServer or ISpawnPointManager here.
		if (!WorldSwitching.IsMultiplayer())
		{
			container.Bind<INetworkEventManagerClient>().AsSingle<NetworkEvents.NetworkEventManagerClientMock>();
			container.Bind<INetworkEventManagerServer>().AsSingle<NetworkEvents.NetworkEventManagerServerMock>();
			container.Bind<IServerTimeClient>().AsSingle<ServerTimeClientMock>();
			container.Bind<ISpawnPointManager>().AsSingle<CustomClasses.Simulation.SpawnPointManagerRandom>();

			// AI bonuses need the new single-player mode flag and a tier of 10 or more, or exactly
			// 1. For example, tier 12 or tier 1 binds AIBonusManager, and tier 5 does not.
			uint tier = LobbyClientUnity.GetMyTier();
			if (Config.Current.PracticeMode.UseNewSingleplayerMode && (tier >= 10 || tier == 1))
				container.BindSelf<AIBonusManager>();

			container.BindSelf<CustomClasses.SingleplayerPauseOnChat>();
		}
		else
		{
			// Live multiplayer uses the real event client and server time, plus the lobby player
			// list and BonusManager that BuildClasses and SetupEntitySystem build.
			container.Bind<INetworkEventManagerClient>().AsSingle<NetworkEvents.NetworkEventManagerClient>();
			container.Bind<IServerTimeClient>().AsSingle<ServerTimeClient>();
			container.BindSelf<LobbyPlayerListPresenter>();
			container.BindSelf<BonusManager>();
		}

		// Bound in every mode after the mode-specific network bindings.
		container.BindSelf<CustomClasses.UsedCubesList>();
	}

	/// <summary>
	/// Registers objects with the base tick loops: normal, late, priority and physics. Some objects
	/// are added to more than one loop. The Build calls rely on the bindings from the three earlier
	/// setup methods.
	/// </summary>
	protected virtual void SetupTickables()
	{
		// The shortcut ticker wraps the GUI input and hint controllers; the hint controller is
		// also ticked on its own below.
		AddTickable(new GUIShortcutTicker_Simulation(container.Build<GUIInputController>(), container.Build<HintSystemController>()));
		AddTickable(container.Build<HintSystemController>());
		AddTickable(container.Build<RoboPointAwardManager>());
		AddTickable(container.Build<PremiumMembership>());
		AddLateTickable(container.Build<RailStateGraphicsV2>());
		AddTickable(container.Build<HARManager>());
		AddTickable(container.Build<CubeCameraManager>());

		// NetworkTime goes in the priority loop, separately from the ordinary tickables.
		AddPriorityTickable(container.Build<NetworkTime>());
		AddTickable(container.Build<DataSenderClient>());

		// The headlight manager needs both the normal and the late tick, so the same instance is
		// added twice.
		HeadLightManager headlightManager = container.Build<HeadLightManager>();
		AddTickable(headlightManager);
		AddLateTickable(headlightManager);

		AddTickable(container.Build<CeilingHeightManager>());

		// Only implementations that are ITickable are ticked, so a non-tickable binding chosen in
		// SetupContainer is skipped here.
		IWeaponFireStateSync weaponFireSync = container.Build<IWeaponFireStateSync>();
		if (weaponFireSync is ITickable)
			AddTickable(weaponFireSync as ITickable);

		// Legs and rotors are ticked per frame and on the physics step.
		LegController legController = container.Build<LegController>();
		AddTickable(legController);
		AddPhysicallyTickable(legController);

		RotorController rotorController = container.Build<RotorController>();
		AddTickable(rotorController);
		AddPhysicallyTickable(rotorController);

		AddLateTickable(container.Build<CrosshairController>());
		AddTickable(container.Build<MinimapAimIndicator>());

		AddLateTickable(container.Build<StatusEffectHudController>());
		AddLateTickable(container.Build<HealAuraManager>());

		// Multiplayer ticks power-ups, base and teammate bonuses, the lobby start presenter and
		// heal bonuses. Single player ticks only the overclocker.
		if (WorldSwitching.IsMultiplayer())
		{
			AddTickable(container.Build<PowerUpManager>());
		
			if (GameModeUtil.HasRespawns(WorldSwitching.GetGameModeType()))
				AddTickable(container.Build<LocalPlayerRespawnSync>());

			AddTickable(container.Build<DefendTheBaseBonusManager>());
			AddTickable(container.Build<ProtectTeamMateBonusManager>());
			AddTickable(container.Build<LobbyGameStartPresenter>());
			AddTickable(container.Build<HealCubesBonusManager>());

			// The repair zone healer is bound for all multiplayer but ticked only outside replay
			// playback.
			if (WorldSwitching.GetGameState() != GameState.SimulationReplay)
				AddTickable(container.Build<CustomClasses.Simulation.RepairZoneHealingManager>());
		}
		else
		{
			AddTickable(container.Build<SingleplayerOverclocker>());
		}

		AddTickable(container.Build<GameTimerUpdaterClient>());

		// The spot manager is put in the priority loop only when it is ITickable.
		ISpotManager spotManager = container.Build<ISpotManager>();
		if (spotManager is ITickable)
			AddPriorityTickable(spotManager as ITickable);

		AddPhysicallyTickable(container.Build<AlignmentRectifierEngine>());
		AddPhysicallyTickable(container.Build<PlayerMachineGroundedTester>());

		// VO needs to be processed after all the events that occurr during one tick
		ITickable vo = container.Build<IVOManager>() as ITickable;
		// The `as` cast yields null when the bound voiceover manager is not ITickable, and then
		// nothing is added.
		if (vo != null)
			AddTickable(vo);
	}

	/// <summary>
	/// Wires input, engines and components into the base entity system. Several objects are added
	/// as engine, tickable and component at once. The set depends on game state, mode and config.
	/// </summary>
	protected virtual void SetupEntitySystem()
	{
		ICursorMode cursorMode = container.Build<ICursorMode>();
		IServiceRequestFactory factory = container.Build<IServiceRequestFactory>();
		GUIInputController guiInputReceiver = container.Build<GUIInputController>();
		// Screens collected here are passed to GUIInputController.AddDisplayScreens below: pause
		// menu, chat, a dummy screen, and in some states the score screen and robot selector.
		List<IGUIDisplay> excludedDisplayScreens = new List<IGUIDisplay>();

		excludedDisplayScreens.Add(container.Build<IPauseMenuController>() as IGUIDisplay);
		excludedDisplayScreens.Add(container.Build<ChatDisplay>());

		BattleScoreScreenController battleScoreScreenController;
		// The score screen is added for multiplayer outside the damage simulator, both as a
		// display screen and as a tickable.
		if (WorldSwitching.IsMultiplayer() && WorldSwitching.GetGameState() != GameState.DamageSimulator)
		{
			battleScoreScreenController = container.Build<BattleScoreScreenController>();
			excludedDisplayScreens.Add(battleScoreScreenController);
			AddTickable(battleScoreScreenController);
		}

		// The robot selector is used only in live Simulation state with machine switching enabled,
		// so replays never get it.
		if (WorldSwitching.GetGameState() == GameState.Simulation && MachineSwitcherInfo.Enabled)
		{
			var robotSelectorController = this.container.Inject(new CustomClasses.Simulation.RobotSwitching.RobotSelectorControllerSim());
			excludedDisplayScreens.Add(robotSelectorController);
		}

		excludedDisplayScreens.Add(new CustomClasses.DummyScreenController());

		guiInputReceiver.AddDisplayScreens(excludedDisplayScreens.ToArray());

		IInputPlugin[] inputPlugins;

		// The damage simulator state uses a single input plugin. Every other state uses the
		// character, world switch, mouse and editing plugins in that order.
		if (WorldSwitching.GetGameState() == GameState.DamageSimulator)
		{
			inputPlugins = new IInputPlugin[] {
				new CustomClasses.DamageSimulator.DamageSimulatorInputPlugin(cursorMode)
			};
		}
		else
		{
			inputPlugins = new IInputPlugin[] {
				ProvideInputPlugin(cursorMode),
				new WorldSwitchInputPlugin(),
				new MouseInputPlugin(),
				new EditingInputPlugin(guiInputReceiver)
			};
		}

		// The input engine is both an engine and a priority tickable.
		var inputEngine = new InputEngine(container.Build<InputController>(),
			inputPlugins);

		AddEngine(inputEngine);
		AddPriorityTickable(inputEngine);

		AddEngine(new WorldSwitchingEngine(container.Build<IDispatchWorldSwitching>()));

		// base.AddComponent skips this class's AddComponent and its extra injection; the objects
		// added this way come from Build or Inject already.
		base.AddComponent(container.Build<CubeCameraManager>());

		ISpotManager spotManager = container.Build<ISpotManager>();
		if (spotManager is IComponent)
			base.AddComponent(spotManager as IComponent);

		base.AddComponent(container.Inject(new FriendChatSimulation()));

		// The weapon engine is registered for each interface it implements: engine, priority tick
		// and late tick.
		IWeaponEngine weaponFireEngine = container.Build<IWeaponEngine>();
		if (weaponFireEngine is IEngine)
			AddEngine(weaponFireEngine as IEngine);
		if (weaponFireEngine is ITickable)
			AddPriorityTickable(weaponFireEngine as ITickable);
		if (weaponFireEngine is ILateTickable)
			AddLateTickable(weaponFireEngine as ILateTickable);

		// The game object factory is passed to FusionTowerEngine through its Inject method before
		// the engine is registered.
		FusionTowerEngine fusionTowerEngine = container.Build<FusionTowerEngine>();
		fusionTowerEngine.Inject(_gameObjectFactory);
		AddEngine(fusionTowerEngine);

		if (WorldSwitching.IsMultiplayer())
		{
			base.AddComponent(container.Inject(new PlatoonChatSimulation()));
			if (GameModeUtil.IsBattleArenaStyle(WorldSwitching.GetGameModeType()))
			{
				AddEngine(container.Inject(new FusionTowerUnderAttackVoiceoverEngine()));
				AddEngine(container.Inject(new TeamBaseUnderAttackVoiceoverEngine()));
			}
		}

		base.AddComponent(container.Build<ZoomMode>());

		AlignmentRectifierEngine alignmentRectifierEngine = container.Build<AlignmentRectifierEngine>();
		AddEngine(alignmentRectifierEngine);
		AddTickable(alignmentRectifierEngine);
		base.AddComponent(alignmentRectifierEngine);

		PlayerAerofoilController playerAerofoilController = container.Build<PlayerAerofoilController>();
		// Each PlayerAerofoilManager the controller creates goes through this class's
		// AddComponent, so it is injected before it is registered.
		playerAerofoilController.SetBuilderFunc((PlayerAerofoilManager manager) => AddComponent(manager));
		AddPhysicallyTickable(playerAerofoilController);

		// Battle arena multiplayer adds the allied shield engine and binds that exact instance, so
		// later Build calls for AlliesFusionShieldEngine return it.
		if (WorldSwitching.IsMultiplayer() && GameModeUtil.IsBattleArenaStyle(WorldSwitching.GetGameModeType()))
		{
			AlliesFusionShieldEngine alliesFusionShieldEngine = container.Inject(new AlliesFusionShieldEngine());
			AddEngine(alliesFusionShieldEngine);
			AddTickable(alliesFusionShieldEngine);
			container.Bind<AlliesFusionShieldEngine>().AsInstance(alliesFusionShieldEngine);

			AddEngine(container.Inject(new FusionShieldActivator()));

			AddLateTickable(container.Build<SupernovaPlayer>());
		}

		// BonusManager gets a late tick only in multiplayer modes with respawns, although
		// BuildClasses builds it for all multiplayer.
		if (WorldSwitching.IsMultiplayer() && GameModeUtil.HasRespawns(WorldSwitching.GetGameModeType()))
			AddLateTickable(container.Build<BonusManager>());

		MachineRespawner machineRespawner = container.Build<MachineRespawner>();
		AddEngine(machineRespawner);
		AddPhysicallyTickable(machineRespawner);

		GameTimerPresenter gameTimerPresenter = container.Build<GameTimerPresenter>();
		AddEngine(gameTimerPresenter);

		// SetSimulation is called before the HUD engine is registered as engine and priority
		// tickable.
		HUDEngine hudEngine = container.Build<HUDEngine>();
		hudEngine.SetSimulation();
		AddEngine(hudEngine);
		AddPriorityTickable(hudEngine);
		AddComponent(container.Build<StatusEffectHudController>());

		CustomClasses.Utils.GUIDrawerEngine guiDrawerEngine = container.Build<CustomClasses.Utils.GUIDrawerEngine>();
		AddEngine(guiDrawerEngine);

		// The framerate display is created only when the utility says it should show in game, and
		// is added as component and late tickable.
		if (Utility.FramerateDisplay.ShouldBeShownInGame())
		{
			Utility.FramerateDisplay framerateDisplay = Utility.FramerateDisplayFactory.ResolveAndCreate();
			AddComponent(framerateDisplay);
			AddLateTickable(framerateDisplay);
		}

		// Stays null unless the blink logic is active; GlobalDragEngine receives this value either
		// way.
		ARBlinkData arBlinkData = null;
		if (ARBlinkDataContainer.IsLogicActive)
		{
			arBlinkData = container.Build<ARBlinkData>();
		}

		// Global drag is set up only in live Simulation state, so replays and the damage simulator
		// run without it.
		if (WorldSwitching.GetGameState() == GameState.Simulation)
		{
			PlayerModifierContainer modifierContainer = container.Build<PlayerModifierContainer>();
			PlayerTeamsContainer teamsContainer = container.Build<PlayerTeamsContainer>();

			var globalDragEngine = new GlobalDragEngine(factory, arBlinkData, modifierContainer, teamsContainer);
			AddEngine(globalDragEngine);
			AddPhysicallyTickable(globalDragEngine);
			AddComponent(globalDragEngine);
		}

		// Screenshot capture is in sim because we take a screenshot outside of sim and it would screenshot our
		// mothership GUI rather than the game
		ScreenshotCapture screenshotCapture = container.Inject(new ScreenshotCapture());
		// The screenshot capture is driven by the late tick.
		AddLateTickable(screenshotCapture);

		// Post-effect engines are skipped in the damage simulator. Bloom and god rays also need
		// their quality threshold. For example, with a minimum of 3 and quality 4, bloom is added.
		if (WorldSwitching.GetGameState() != GameState.DamageSimulator)
		{
			if (Config.Current.Fun.BlackAndWhitePostmortemCamera)
			{
				var postMortemViewController = container.Inject(new CustomClasses.Graphical.PostMortemViewController());
				AddEngine(postMortemViewController);
			}

			if (Config.Current.Graphics.EnableBloomInBattle && QualitySettings.GetQualityLevel() >= Config.Current.Graphics.BloomMinimalQualityLevel)
			{
				var bloomController = container.Inject(new SimulationBloomController());
				AddEngine(bloomController);
			}

			if (Config.Current.Graphics.EnableGodRaysInBattle && QualitySettings.GetQualityLevel() >= Config.Current.Graphics.GodRaysMinimalQualityLevel && !LobbyClientUnity.nightBattle)
			{
				var sunShaftsController = container.Inject(new CustomClasses.Graphical.SimulationSunShaftsController());
				AddEngine(sunShaftsController);
				AddLateTickable(sunShaftsController);
			}
		}

		// Zoom mode was already added as a component above; here it also gets the late tick.
		AddLateTickable(container.Build<ZoomMode>());
	}

	/// <summary>
	/// Builds objects that no other setup step pulls in, discarding the results, so they are
	/// created during construction. FabricAudioUpdater is also started.
	/// </summary>
	protected virtual void BuildClasses()
	{
		FabricAudioUpdater fabricAudioUpdater = container.Build<FabricAudioUpdater>();
		fabricAudioUpdater.Run();

		container.Build<IPlayerLevelAdvancementController>();

		container.Build<IKillTracker>();
		container.Build<KillSoundPlayer>();
		container.Build<HealthUpdateManager>();
		container.Build<ElectroplatesManager>();
		container.Build<CubeDamageTracker>();
		container.Build<RemoteAlignmentRectifierManager>();
		// Hands the GUI flow the callback that starts networking; no connection is attempted until
		// the flow calls it.
		container.Build<IInitialSimulationGUIFlow>().SetConnectToGameServer(ConnectToGameServer);
		container.Build<MachinePreloader>();
		container.Build<MachineCpuDataManager>();
		container.Build<ScoutingBonusManager>();
		container.Build<LocalPlayerDestructionHandler>();

		container.Build<CustomClasses.Graphical.SimulationGlobalFogController>();

		if (WorldSwitching.IsMultiplayer())
		{
			if (GameModeUtil.IsBattleArenaStyle(WorldSwitching.GetGameModeType()))
			{
				container.Build<TeamBaseDestructionAudioTrigger>();
				container.Build<FusionShieldActivationAudioPlayer>();
				container.Build<NormalModePreloader>();
			}

			container.Build<AssistBonusManager>();
			container.Build<HealingAssistBonusManager>();
			container.Build<BonusManager>();

			if (GameModeUtil.IsClassicStyle(WorldSwitching.GetGameModeType()))
			{
				container.Build<TeamBaseAudioGui>();
			}

			// The deathmatch audio manager is created and injected but not kept or registered
			// here.
			if (GameModeUtil.IsDeathmatchStyle(WorldSwitching.GetGameModeType()))
				container.Inject(new CustomClasses.DeathmatchAudioManager());
		}
		else
		{
			// Single-player trackers, bonuses, respawner and destruction handler are built
			// eagerly, matching the bindings from the single-player branch.
			container.Build<SinglePlayerRoboPointTracker>();
			container.Build<SinglePlayerBonusManager>();
			container.Build<SinglePlayerRespawner>();
			container.Build<DestroyMachineGameobjectHandler>();
		}
	}

	/// <summary>
	/// Supplies the character input plugin, giving it the cursor mode and the GameStartDispatcher
	/// built from the container.
	/// </summary>
	IInputPlugin ProvideInputPlugin(ICursorMode cursorMode)
	{
		return new CharacterInputPlugin(cursorMode, container.Build<GameStartDispatcher>());
	}

	/// <summary>
	/// The callback passed to IInitialSimulationGUIFlow in BuildClasses.
	/// </summary>
	void ConnectToGameServer()
	{
		InitializeNetwork();
	}

	/// <summary>
	/// Picks the network initialiser by mode and starts it. NetworkTime begins running only if
	/// Start returns without throwing.
	/// </summary>
	void InitializeNetwork()
	{
		Utility.Console.SystemLog(string.Format("Initializing Network. Is Multiplayer: {0}", WorldSwitching.IsMultiplayer()));

		try
		{
			// Single player uses the mock initialiser over the container. Multiplayer passes this
			// root, the container, the MonoBehaviour factory and the INetworkManager chosen in
			// SetupNetworkContainer.
			if (!WorldSwitching.IsMultiplayer())
				_network = new NetworkInitialisationMockClientUnity(container);
			else
				_network = new NetworkInitialisationClientUnity(this, container, container.Build<IMonoBehaviourFactory>(), container.Build<INetworkManager>());

			_network.Start();

			NetworkTime.IsRunning = true;
		}
		catch (Exception e)
		{
			// Logs the failure and rethrows, so the caller still sees the exception and
			// NetworkTime.IsRunning stays unset.
			Utility.Console.LogError("Network initialization failed");
			throw e;
		}
	}

	/// <summary>
	/// Runs after the framework starts. It notifies the container, sets up maintenance and error
	/// windows, and spawns HUD prefabs, with multiplayer prefabs first.
	/// </summary>
	public void OnFrameworkInitialized()
	{
		// The darkener cache gets the quality level before the base and container notifications
		// run.
		MachinePartDarkenerCache.SetQualityLevel(UnityEngine.QualitySettings.GetQualityLevel());

		base.OnFrameworkInitialized();
		(container as ContextContainer).NotifyFrameworkInitialized();

		MaintenanceMode.Instance.Init(_gameObjectFactory, container.Build<GUIInputController>());
		ErrorWindow.Init(_gameObjectFactory);

		if (WorldSwitching.IsMultiplayer())
			BuildMultiplayerObjects();

		BuildObjects();

		// The fixed step is set only after objects are built; TimeC was seeded in the constructor
		// with the previous fixed delta.
		Time.fixedDeltaTime = 0.033333335f;
	}

	/// <summary>
	/// Tears down after the base: notifies the container, clears static caches that outlive the
	/// scene, drops the network initialiser and saves settings.
	/// </summary>
	public void OnFrameworkDestroyed()
	{
		base.OnFrameworkDestroyed();

		(container as ContextContainer).NotifyFrameworkDeinitialized();

		GlobalCache.CleanUp();
		TeamColourUtility.CleanUp();
		MachinePartDarkenerCache.CleanUp();
		PlasmaCannonProjectileData.Reset();
		NguiInputBlocker.Reset();

		// The Halloween pumpkin material cache is cleared only in Halloween battles.
		if (LobbyClientUnity.isHalloweenBattle)
		{
			CustomClasses.Seasonal.Halloween.HalloweenPumpkinMaterialCache.CleanUp();
		}

		_network = null;
		PersistentSettings.Save();
	}

	/// <summary>
	/// DestroyGameObjectInGame behaviours are ignored. An IComponent goes through AddComponent,
	/// which injects and registers it; any other behaviour is only injected. Context-aware
	/// behaviours are told either way.
	/// </summary>
	public void OnMonoBehaviourAdded(MonoBehaviour behaviour)
	{
		if (behaviour is DestroyGameObjectInGame)
			return;

		IComponent component = behaviour as IComponent;

		if (component != null)
			AddComponent(component);
		else
			container.Inject(behaviour);

		IContextAware contextAware = behaviour as IContextAware;
		if (contextAware != null)
			contextAware.OnAddedToContext(this);
	}

	public void OnMonoBehaviourRemoved(MonoBehaviour behaviour)
	{
		// Nothing is removed while the framework is closing, so components and context-aware
		// behaviours get no removal call during shutdown.
		if (FrameworkInfo.isClosing)
			return;

		IComponent component = behaviour as IComponent;
		if (component != null)
			RemoveComponent(component);

		IContextAware contextAware = behaviour as IContextAware;
		if (contextAware != null)
			contextAware.OnRemovedFromContext(this);
	}

	/// <summary>
	/// Injects before registering, so a component's dependencies are set before the base system
	/// sees it.
	/// </summary>
	public void AddComponent(IComponent component)
	{
		container.Inject(component);
		base.AddComponent(component);
	}

	/// <summary>
	/// Only forwards to the base; no injection is undone.
	/// </summary>
	public void RemoveComponent(IComponent component)
	{
		base.RemoveComponent(component);
	}

	/// <summary>
	/// Spawns HUD prefabs for every mode. Respawn modes get the crystal player list. The game timer
	/// is built here only for single player; multiplayer gets it from BuildMultiplayerObjects.
	/// </summary>
	void BuildObjects()
	{
		if (GameModeUtil.HasRespawns(WorldSwitching.GetGameModeType()))
			_gameObjectFactory.Build("HUD_Players_Crystal");
		else
			_gameObjectFactory.Build("HUD_Players");

		_gameObjectFactory.Build("HUD_Chat");

		if (WorldSwitching.IsSingleplayer())
			_gameObjectFactory.Build("HUD_GameTimer");
	}

	/// <summary>
	/// Deathmatch style needs only the game timer and returns early. Classic style gets team base
	/// stats plus the timer, and any other mode gets the crystal base HUD.
	/// </summary>
	void BuildMultiplayerObjects()
	{
		if (GameModeUtil.IsDeathmatchStyle(WorldSwitching.GetGameModeType()))
		{
			_gameObjectFactory.Build("HUD_GameTimer");
			return;
		}

		if (GameModeUtil.IsClassicStyle(WorldSwitching.GetGameModeType()))
		{
			_gameObjectFactory.Build("HUD_TeamBaseStats");
			_gameObjectFactory.Build("HUD_GameTimer");
		}
		else
		{
			_gameObjectFactory.Build("HUD_TeamCrystalBases");
		}
	}

	/// <summary>
	/// Chooses recorder, player and ticker implementations. For example, a live multiplayer battle
	/// with recording enabled gets ReplayRecorder, ReplayPlayerInactive and ReplayTicker. With
	/// recording disabled in config, it gets all three inactive types. Playback gets
	/// ReplayRecorderInactive, ReplayPlayer and ReplayTicker.
	/// </summary>
	void SetupReplaySystem()
	{
		bool isPlayback = ReplayManager.Status == ReplayStatus.Playback;
		// Recording applies only to live multiplayer; single player and playback never record.
		bool isRecording = WorldSwitching.IsMultiplayer() && !isPlayback;

		if (isRecording && !Config.Current.Replays.RecordReplays)
		{
			isRecording = false;
			Utility.Console.Log("Skip recording replays - disabled by player");
		}

		if (isRecording)
			container.Bind<CustomClasses.ReplaySystem.IReplayRecorder>().AsSingle<CustomClasses.ReplaySystem.ReplayRecorder>();
		else
			container.Bind<CustomClasses.ReplaySystem.IReplayRecorder>().AsSingle<CustomClasses.ReplaySystem.ReplayRecorderInactive>();

		if (isPlayback)
			container.Bind<CustomClasses.ReplaySystem.IReplayPlayer>().AsInstance(new CustomClasses.ReplaySystem.ReplayPlayer((obj) => container.Inject(obj)));
		else
			container.Bind<CustomClasses.ReplaySystem.IReplayPlayer>().AsSingle<CustomClasses.ReplaySystem.ReplayPlayerInactive>();

		if (isRecording || isPlayback)
			container.Bind<CustomClasses.ReplaySystem.IReplayTicker>().AsSingle<CustomClasses.ReplaySystem.ReplayTicker>();
		else
			container.Bind<CustomClasses.ReplaySystem.IReplayTicker>().AsSingle<CustomClasses.ReplaySystem.ReplayTickerInactive>();

		// Active recorder and player are built eagerly. Playback also adds ReplayPlayerControls to
		// the priority tick loop.
		if (isRecording)
			container.Build<CustomClasses.ReplaySystem.IReplayRecorder>();

		if (isPlayback)
		{
			container.Build<CustomClasses.ReplaySystem.IReplayPlayer>();
			AddPriorityTickable(container.Inject(new CustomClasses.ReplaySystem.ReplayPlayerControls()));
		}
	}
}
