/*
 * Sets up the mothership scene as a composition root. The constructor resets static game state,
 * then runs four steps in a fixed order: it loads the string tables, binds services into an IoC
 * container, binds the replay manager, and finally builds objects from those bindings and
 * registers them with the SystemRoot base as engines, tickables or components. Any exception in
 * these steps is logged and swallowed. Later, framework lifecycle callbacks start the mothership
 * and tear down caches. Unity behaviours added or removed at runtime pass through this class,
 * which injects them or registers them as components.
 */
using System;
using CustomClasses;
using CustomClasses.Maps;
using CustomClasses.Mothership.CubeDescriptions;
using CustomClasses.Mothership.CubeTags;
using CustomClasses.ReplaySystem;
using CustomClasses.UI;
using Framework.ES;
using Framework.Tick;
using LobbyServiceLayer;
using Mothership;
using Simulation;
using SocialServiceLayer;
using Svelto.Command;
using Svelto.Context;
using Svelto.IoC;
using Svelto.ServiceLayer;
using UnityEngine;

/// <summary>
/// Acts as the Unity context and entity-system context, and is bound under both interfaces in its
/// own container.
/// </summary>
internal sealed class MainLevel : SystemRoot, IUnityContext, IEntitySystemContext, ICompositionRoot
{
  /// <summary>
  /// Kept in a field as well as in the container, because SetupEntitySystem passes it to
  /// MaintenanceMode and OnFrameworkInitialized passes it to ErrorWindow.
  /// </summary>
  private IGameObjectFactory _gameObjectFactory;

  /// <summary>
  /// Null until SetupContainer runs; every Build and Inject in this class depends on it.
  /// </summary>
  public IContainer container { get; private set; }

  /// <summary>
  /// The UnityTicker handed to the base drives the tickables registered in SetupEntitySystem.
  /// </summary>
  public MainLevel()
    : base(new UnityTicker())
  {
    // Seeds TimeC with the current frame delta and physics delta so time values exist before any
    // engine ticks.
    TimeC.OnTick(Time.deltaTime);
    TimeC.OnPhysicsTick(Time.fixedDeltaTime);
    ReplayStatic.CompatibilityGameVersion = 6420;
    // Restarts this static counter at zero for each construction of the mothership level.
    DualCubeEdge.Counter = 0;
    // Everything inside is caught by one handler. If SetupContainer throws, the container may be
    // partly bound and SetupEntitySystem never runs, yet the object is still constructed.
    try
    {
      // The game state and replay status are submitted before any service is built, so objects
      // built later read Mothership and Disabled.
      WorldSwitching.SubmitGameState(GameState.Mothership);
      ReplayManager.SubmitStatus(ReplayStatus.Disabled);
      LocalPlayerInfo.SubmitName(PlayerIOUtility.Instance.MyPlayerName);
      NetworkConnectionStatus.Reset();
      Utility.Console.SystemLog("Initializing Mothership");
      PlayerIOComms.Instance.CreateMyRoom();
      MainThreadCaller.Init();
      QualitySettingsUtility.Initiate();
      // Saves the current skybox so NightBattleActivator holds the mothership one.
      NightBattleActivator.mothershipSkybox = RenderSettings.skybox;
      ToggleUIController.UIEnabled = true;
      ToggleUIController.ForceInvalid = true;
      ParticleTracker.Initiate();
      // The order matters: SetupEntitySystem calls Build on bindings made in SetupContainer and
      // SetupReplaySystem, so it must run last.
      this.InitialiseStrings();
      this.SetupContainer();
      this.SetupReplaySystem();
      this.SetupEntitySystem();
    }
    catch (Exception ex)
    {
      Utility.Console.LogError("Crash during MainLevel initialization " + ex.ToString());
    }
  }

  /// <summary>
  /// Initialises the error and special-item string tables before any service that might show those
  /// strings is built.
  /// </summary>
  private void InitialiseStrings()
  {
    InitErrors.Init();
    SocialErrors.Init();
    SpecialItemsStrings.Init();
  }

  /// <summary>
  /// Registers bindings only. AsInstance entries are constructed right here, AsSingle maps an
  /// interface to a concrete type, and BindSelf maps a type to itself; the remaining objects are
  /// obtained through later Build calls.
  /// </summary>
  private void SetupContainer()
  {
    // The container is given the base class's _processed value and the base hooks.
    this.container = new ContextContainer(this._processed, new BaseContainerHooks());
    this._gameObjectFactory = new ContextGameObjectFactory(this);
    this.container.Bind<MapTheater>().AsInstance<MapTheater>(new MapTheater());
    this.container.Bind<IMonoBehaviourFactory>().AsInstance<ContextMonoBehaviourFactory>(new ContextMonoBehaviourFactory(this));
    this.container.Bind<IGameObjectFactory>().AsInstance<IGameObjectFactory>(this._gameObjectFactory);
    // This MainLevel is bound as both IUnityContext and IEntitySystemContext, so dependents asking
    // for either receive this same object.
    this.container.Bind<IUnityContext>().AsInstance<MainLevel>(this);
    this.container.Bind<IEntitySystemContext>().AsInstance<MainLevel>(this);
    this.container.Bind<ChatController>().AsInstance<ChatController>(new ChatController(ChatControllerMode.Mothership));
    // The registry takes the container itself, so this line needs the assignment at the top of the
    // method to have run.
    this.container.Bind<CustomClasses.ChatCommands.ChatCommandRegistry>().AsInstance<CustomClasses.ChatCommands.ChatCommandRegistry>(new CustomClasses.ChatCommands.ChatCommandRegistry(this.container));
    this.container.Bind<IServiceRequestFactory>().AsSingle<WebStorageRequestFactory>();
    // Exposes the base class's tickEngine under ITicker for injected consumers.
    this.container.Bind<ITicker>().AsInstance<ITicker>(this.tickEngine);
    this.container.Bind<ICubeCatalog>().AsSingle<CubeCatalog>();
    this.container.Bind<IEditorCubeFactory>().AsSingle<EditorCubeFactory>();
    this.container.Bind<ISimulationCubeFactory>().AsSingle<SimulationCubeFactory>();
    this.container.Bind<IMachineBuilder>().AsSingle<MachineBuilder>();
    this.container.Bind<IMachineMap>().AsSingle<MachineMap>();
    // The command factory also receives the container to resolve commands through.
    this.container.Bind<ICommandFactory>().AsInstance<Svelto.IoC.CommandFactory>(new Svelto.IoC.CommandFactory(this.container));
    this.container.Bind<ICubeHolder>().AsSingle<CubeHolder>();
    this.container.Bind<ICursorMode>().AsSingle<CursorMode>();
    this.container.Bind<ICubeInventory>().AsSingle<CubeInventory>();
    this.container.Bind<ICubeDepotData>().AsSingle<CubeDepotData>();
    this.container.Bind<IWallet>().AsSingle<Wallet>();
    this.container.Bind<ITechTreeData>().AsSingle<TechTreeData>();
    this.container.Bind<IUnlockedItemsData>().AsSingle<UnlockedItemsData>();
    // Picks the cash presenter by Steam availability: without Steam, GalaxyCashPresenter is bound;
    // with Steam, GalaxyCashPresenterSteam. SetupEntitySystem casts the result with 'as
    // IGUIDisplay', which yields null in the display array if the chosen type does not implement
    // it.
    if (!SteamManager.Instance.isSteamAvailable)
      this.container.Bind<IGalaxyCashPresenter>().AsSingle<GalaxyCashPresenter>();
    else
      this.container.Bind<IGalaxyCashPresenter>().AsSingle<GalaxyCashPresenterSteam>();
    this.container.Bind<IDispatchWorldSwitching>().AsSingle<WorldSwitching>();
    this.container.Bind<IPauseManager>().AsSingle<PauseManagerMock>();
    this.container.Bind<IPlayerLevel>().AsSingle<PlayerLevel>();
    this.container.Bind<IPlayerLevelData>().AsSingle<PlayerLevelData>();
    this.container.Bind<ITierData>().AsSingle<TierData>();
    this.container.Bind<ITotalRPEarned>().AsSingle<TotalRPEarned>();
    this.container.Bind<IRobotTier>().AsSingle<RobotTier>();
    this.container.Bind<IRobotRanking>().AsSingle<RobotRanking>();
    this.container.Bind<IPlayerLevelAdvancementController>().AsSingle<PlayerLevelAdvancementController>();
    this.container.Bind<ICPUPower>().AsSingle<CPUPower>();
    this.container.Bind<ICPUBonus>().AsSingle<CPUBonus>();
    this.container.Bind<IMachineTeleportAudio>().AsSingle<MachineTeleportAudioDummy>();
    this.container.Bind<IPauseMenuController>().AsSingle<PauseMenuController>();
    this.container.Bind<ISocialEventHandlerFactory>().AsSingle<SocialEventHandlerFactory>();
    this.container.Bind<ISocialRequestFactory>().AsSingle<SocialRequestFactory>();
    this.container.Bind<ILobbyEventWrapperFactory>().AsSingle<LobbyServiceLayer.PlayerIO.LobbyEventWrapperFactory>();
    this.container.Bind<ILobbyEventHandlerFactory>().AsSingle<LobbyEventHandlerFactory>();
    this.container.Bind<ILobbyRequestFactory>().AsSingle<LobbyRequestFactory>();
    this.container.Bind<IInputRemappingSaveData>().AsSingle<InputRemappingSaveDataRewired>();
    this.container.BindSelf<CubeDescriptionManager>();
    this.container.BindSelf<CubeTagManager>();
    this.container.BindSelf<ChatWarningDialogue>();
    this.container.BindSelf<IgnoreList>();
    this.container.BindSelf<CubeDepotCart>();
    this.container.BindSelf<CurrentCubeSelectorCategory>();
    this.container.BindSelf<WeaponTypeEditModeCount>();
    this.container.BindSelf<CPUExceededDisplay>();
    this.container.BindSelf<AutoSaveController>();
    this.container.BindSelf<RobotValidator>();
    this.container.BindSelf<CubeLauncherPermission>();
    this.container.BindSelf<CubeRatingData>();
    this.container.BindSelf<AutoRepairController>();
    this.container.BindSelf<CubeCatalog>();
    this.container.BindSelf<SpecialItems>();
    this.container.BindSelf<MothershipSelector>();
    this.container.BindSelf<HintSystemController>();
    this.container.BindSelf<ProfileUpdateNotification>();
    this.container.BindSelf<CubeCaster>();
    this.container.BindSelf<MachineMover>();
    this.container.BindSelf<CubeBoundsCache>();
    this.container.BindSelf<RobotNudgeManager>();
    this.container.BindSelf<EnterBattleChecker>();
    this.container.BindSelf<ChairTracker>();
    this.container.BindSelf<CubeSelectorDisplay>();
    this.container.BindSelf<GhostCubeController>();
    this.container.BindSelf<CubeDepotDisplay>();
    this.container.BindSelf<TechTreeDisplay>();
    this.container.BindSelf<TopBarDisplay>();
    this.container.BindSelf<SettingsDisplay>();
    this.container.BindSelf<SocialDisplay>();
    this.container.BindSelf<InputController>();
    this.container.BindSelf<GUIInputController>();
    this.container.BindSelf<AvatarHiderController>();
    this.container.BindSelf<TimeC>();
    this.container.BindSelf<QuitListenerManager>();
    this.container.BindSelf<CustomClasses.InputSystem.InputBindingReader>();
    this.container.BindSelf<MapAdditionSpawner>();
    this.container.BindSelf<BlinkingLights>();
    this.container.BindSelf<MarsPropActivator>();
    this.container.BindSelf<CustomClasses.Mothership.PaintMode>();
    this.container.BindSelf<CustomClasses.Mothership.PaintModeGhostCube>();
    this.container.BindSelf<CustomClasses.Mothership.CubePaintTool>();
    this.container.BindSelf<CustomClasses.UI.Mothership.MissingCubesErrorScreenController>();
    this.container.BindSelf<LevelRewardsController>();
    this.container.BindSelf<DevMessagePresenter>();
    this.container.BindSelf<TechPointBalance>();
    this.container.BindSelf<ControlsDisplay>();
    this.container.BindSelf<BalanceRefresher>();
    this.container.BindSelf<HUDEngine>();
    this.container.BindSelf<CustomClasses.Utils.GUIDrawerEngine>();
    this.container.BindSelf<CustomClasses.UI.OnlinePlayerCountDisplayEngine>();
    this.container.BindSelf<GaragePresenter>();
    this.container.BindSelf<GarageDisplay>();
    this.container.BindSelf<EnterPlanetDialogueController>();
    this.container.BindSelf<BattleCountdownScreenController>();
    this.container.BindSelf<CustomClasses.Mothership.GarageAdvertScreen>();
    this.container.BindSelf<WorldSwitching>();
    this.container.BindSelf<RoboData>();
    this.container.BindSelf<BattleTimerLobby>();
    this.container.BindSelf<ChatSettings>();
    this.container.BindSelf<BuyPremiumDisplay>();
    this.container.BindSelf<PremiumMembership>();
    this.container.BindSelf<LobbyClientEditModeUnity>();
    this.container.BindSelf<BlurEffectController>();
    this.container.BindSelf<DummyPracticeModeScreenDisplay>();
    this.container.BindSelf<PlatoonPresenter>();
    this.container.BindSelf<PlatoonInviteManager>();
    this.container.BindSelf<PlatoonReadyForBattleDisplay>();
    this.container.BindSelf<FriendManager>();
    this.container.BindSelf<FriendInviteManager>();
    this.container.BindSelf<MothershipEventStreamManager>();
    this.container.BindSelf<InterruptedAction>();
    this.container.BindSelf<MasterVolumeController>();
    this.container.BindSelf<MouseSettings>();
    this.container.BindSelf<ProfanityFilter>();
    this.container.BindSelf<ChatDisplay>();
    this.container.BindSelf<GenericInfoDisplay>();
    this.container.BindSelf<TechPointsTradePresenter>();
    this.container.BindSelf<FirstVictoryBonusController>();
    this.container.BindSelf<FirstVictoryBonusPresenter>();
    this.container.BindSelf<SellRobotPresenter>();
    this.container.BindSelf<RobotShopDisplay>();
    this.container.BindSelf<RobotShopController>();
    this.container.BindSelf<CustomClasses.Roboshop.RobotShopBayColourifier>();
    this.container.BindSelf<LeaderboardPresenter>();
    this.container.BindSelf<LeaderboardData>();
    this.container.BindSelf<LastBattleScoreController>();
    this.container.BindSelf<MachineEditorBuilder>();
    this.container.BindSelf<MachineEditorGraphUpdater>();
    this.container.BindSelf<MachineColorUpdater>();
    this.container.BindSelf<IncompatibleCubesUpdater>();
    this.container.BindSelf<CameraPreview>();
    this.container.BindSelf<LoadBalancing>();
    this.container.BindSelf<RankedBattleTimerLobby>();
    this.container.BindSelf<RankedBattleTimerPresenter>();
    this.container.BindSelf<RankedBattleAudio>();
    this.container.BindSelf<MachineCollisionsChecker>();
    this.container.BindSelf<VolumeInitializer>();
    this.container.BindSelf<PlayerRankingController>();
    this.container.BindSelf<MegabotData>();
    this.container.BindSelf<BossBattle>();
    this.container.BindSelf<Mothership.NormalBattleAvailability>();
    this.container.BindSelf<ChallengeBattleAvailability>();
    this.container.BindSelf<MegabossBattleAvailability>();
    this.container.BindSelf<ClassicModeAvailability>();
    this.container.BindSelf<MatchModeAvailability>();
    this.container.BindSelf<SerialKeyManager>();
    this.container.BindSelf<EnterCodeDisplay>();
    this.container.BindSelf<GameObjectPool>();
    this.container.BindSelf<MachineEditorBatcher>();
    this.container.BindSelf<MachineUpdater>();
    this.container.BindSelf<IgnoreList>();
    this.container.BindSelf<MirrorMode>();
    this.container.BindSelf<CubeRaycastInfo>();
    this.container.BindSelf<SocialSettings>();
    this.container.BindSelf<DesiredGameMode>();
    this.container.BindSelf<WeaponsUsedTracker>();
    this.container.BindSelf<GargeSlotsUsedTracker>();
    this.container.BindSelf<CustomClasses.Mothership.EditorMassUtility>();
    this.container.BindSelf<CustomClasses.Machine.Icons.MachineIconsDatabase>();
    this.container.BindSelf<CustomClasses.Mothership.EditorMachineSnapshot>();
    this.container.BindSelf<CustomClasses.Graphical.GraphicsOverrides>();
    this.container.BindSelf<CustomClasses.UndoController>();
    this.container.BindSelf<InitialMothershipGUIFlow>();
    // The hotbar is bound only when the config flag is on. Because this returns early, any binding
    // added below it would also be skipped when the flag is off. SetupEntitySystem tests the same
    // flag before building it, so both checks must stay in step.
    if (!Config.Current.Mothership.CubeHotbarEnabled)
      return;
    this.container.BindSelf<CustomClasses.Hotbar.CubeHotbarController>();
  }

  private void SetupReplaySystem()
  {
    this.container.BindSelf<ReplayManager>();
  }

  /// <summary>
  /// Builds objects from the container and registers them with the base by role: AddEngine,
  /// AddTickable, AddPriorityTickable, AddLateTickable and AddComponent. Some objects are
  /// registered under two roles.
  /// </summary>
  private void SetupEntitySystem()
  {
    // The cursor mode is built first because CharacterInputPlugin below takes it.
    ICursorMode mode = this.container.Build<ICursorMode>();
    GUIInputController builder = this.container.Build<GUIInputController>();
    // The two entries built through interfaces are cast with 'as IGUIDisplay'; the rest are
    // concrete display types passed directly.
    builder.AddDisplayScreens(new IGUIDisplay[] { this.container.Build<IPauseMenuController>() as IGUIDisplay, this.container.Build<TechTreeDisplay>(), this.container.Build<CubeSelectorDisplay>(), this.container.Build<CubeDepotDisplay>(), this.container.Build<SettingsDisplay>(), this.container.Build<ControlsDisplay>(), this.container.Build<GarageDisplay>(), this.container.Build<RobotShopDisplay>(), this.container.Build<BattleCountdownScreenController>(), this.container.Build<IGalaxyCashPresenter>() as IGUIDisplay, this.container.Build<EnterPlanetDialogueController>(), this.container.Build<BuyPremiumDisplay>(), this.container.Build<LevelRewardsController>(), this.container.Build<DummyPracticeModeScreenDisplay>(), this.container.Build<TopBarDisplay>(), this.container.Build<SocialDisplay>(), this.container.Build<ChatDisplay>(), this.container.Build<GenericInfoDisplay>(), this.container.Build<EnterCodeDisplay>(), this.container.Build<CustomClasses.UI.Mothership.MissingCubesErrorScreenController>() });
    // Input is handled by one engine fed by four plugins; CharacterInputPlugin gets null for its
    // second argument, and EditingInputPlugin shares the same GUIInputController.
    InputEngine entitysystem = new InputEngine(this.container.Build<InputController>(), new IInputPlugin[] { new CharacterInputPlugin(mode, null), new MouseInputPlugin(), new WorldSwitchInputPlugin(), new EditingInputPlugin(builder) });
    // The input engine is both an engine and a priority tickable, so it is added twice under
    // different roles.
    this.AddEngine(entitysystem);
    this.AddPriorityTickable(entitysystem);
    this.AddEngine(new WorldSwitchingEngine(this.container.Build<WorldSwitching>()));
    this.AddTickable(new GUIShortcutTicker(builder));
    this.AddTickable(this.container.Build<HintSystemController>());
    this.AddTickable(this.container.Build<BalanceRefresher>());
    this.AddTickable(this.container.Build<PremiumMembership>());
    this.AddTickable(this.container.Build<PlatoonInviteManager>());
    this.AddTickable(this.container.Build<FriendInviteManager>());
    this.AddTickable(this.container.Build<RankedBattleTimerLobby>());
    this.AddTickable(this.container.Build<ChallengeBattleAvailability>());
    this.AddTickable(this.container.Build<MegabossBattleAvailability>());
    this.AddTickable(this.container.Build<ClassicModeAvailability>());
    this.AddTickable(this.container.Build<ControlsDisplay>());
    this.AddTickable(this.container.Build<CustomClasses.Mothership.PaintMode>());
    this.AddTickable(this.container.Build<CustomClasses.Mothership.CubePaintTool>());
    this.AddTickable(this.container.Build<CubeCaster>());
    // PaintModeGhostCube is only built, not added to any tick list or as a component.
    this.container.Build<CustomClasses.Mothership.PaintModeGhostCube>();
    this.AddLateTickable(this.container.Build<CustomClasses.Mothership.EditorMassUtility>());
    WorldSwitchInputMothership worldSwitchInput = new WorldSwitchInputMothership(builder, this.container.Build<Mothership.NormalBattleAvailability>(), this.container.Build<ChallengeBattleAvailability>(), this.container.Build<MegabossBattleAvailability>(), this.container.Build<ClassicModeAvailability>(), this.container.Build<DesiredGameMode>());
    this.AddComponent(worldSwitchInput);
    // Inject fills the new object, and then AddComponent injects it again through the override
    // below.
    this.AddComponent(this.container.Inject<PlatoonChatMotherShip>(new PlatoonChatMotherShip()));
    this.AddComponent(this.container.Build<MirrorMode>());
    this.AddComponent(this.container.Build<TechPointsTradePresenter>());
    this.AddComponent(this.container.Build<RobotNudgeManager>());
    // HUDEngine is registered both as an engine and as a priority tickable.
    HUDEngine hudEngine = this.container.Build<HUDEngine>();
    this.AddEngine(hudEngine);
    this.AddPriorityTickable(hudEngine);
    this.AddEngine(this.container.Build<CustomClasses.Utils.GUIDrawerEngine>());
    // The framerate display is created and added as a component and a late tickable only when it
    // should be shown in game.
    if (Utility.FramerateDisplay.ShouldBeShownInGame())
    {
      Utility.FramerateDisplay component = Utility.FramerateDisplayFactory.ResolveAndCreate();
      this.AddComponent(component);
      this.AddLateTickable(component);
    }
    // Registered as both an engine and a normal tickable.
    CustomClasses.UI.OnlinePlayerCountDisplayEngine tickable = this.container.Build<CustomClasses.UI.OnlinePlayerCountDisplayEngine>();
    this.AddEngine(tickable);
    this.AddTickable(tickable);
    // Builds objects that are never registered with the root; only their construction and
    // injection take effect.
    this.BuildClasses();
    this.AddComponent(this.container.Build<CustomClasses.UndoController>());
    this.AddLateTickable(this.container.Build<CustomClasses.Mothership.GarageAdvertScreen>());
    this.AddLateTickable(this.container.Build<AutoSaveController>());
    // Uses the same flag as the end of SetupContainer; with the flag off, the hotbar was never
    // bound and is not built.
    if (Config.Current.Mothership.CubeHotbarEnabled)
      this.AddPriorityTickable(this.container.Build<CustomClasses.Hotbar.CubeHotbarController>());
    // ScreenshotCapture is injected by hand and added as a late tickable, not as a component, so
    // it is injected only once.
    CustomClasses.ScreenshotCapture o = this.container.Inject<CustomClasses.ScreenshotCapture>(new CustomClasses.ScreenshotCapture());
    this.AddLateTickable(o);
    // MaintenanceMode receives the game object factory and the GUI input controller built above.
    MaintenanceMode.Instance.Init(this._gameObjectFactory, builder);
  }

  /// <summary>
  /// Each call builds an object for the side effects of its construction and injection; none of
  /// them is added to the root.
  /// </summary>
  private void BuildClasses()
  {
    this.container.Build<IInputRemappingSaveData>();
    this.container.Build<WeaponsUsedTracker>();
    this.container.Build<GargeSlotsUsedTracker>();
    this.container.Build<InitialMothershipGUIFlow>();
    this.container.Build<LeaderboardPresenter>();
    this.container.Build<MachineColorUpdater>();
    this.container.Build<MachineCollisionsChecker>();
    this.container.Build<IncompatibleCubesUpdater>();
    this.container.Build<RankedBattleAudio>();
    this.container.Build<PlayerRankingController>();
    this.container.Build<AutoRepairController>();
    this.container.Build<MachineUpdater>();
  }

  /// <summary>
  /// Runs after the framework is up. The darkener cache gets the quality level first, then the base
  /// and container are notified, then the error window and mothership start, and the physics step
  /// and frame cap are set last.
  /// </summary>
  public void OnFrameworkInitialized()
  {
    MachinePartDarkenerCache.SetQualityLevel(QualitySettings.GetQualityLevel());
    base.OnFrameworkInitialized();
    (this.container as ContextContainer).NotifyFrameworkInitialized();
    ErrorWindow.Init(this._gameObjectFactory);
    // The 'as' cast works because IDispatchWorldSwitching is bound AsSingle to WorldSwitching in
    // SetupContainer; binding another type there would give null and make StartMothership throw.
    WorldSwitching worldSwitching = this.container.Build<IDispatchWorldSwitching>() as WorldSwitching;
    worldSwitching.StartMothership();
    MaterialFixer.Run();
    MachineSwitcherInfo.SubmitData(false, null);
    // Sets a fixed physics step of about 1/60 s, about 60 physics steps per second. This replaces
    // the fixed delta that TimeC was seeded with in the constructor.
    Time.fixedDeltaTime = 0.016667f;
    // Caps the frame rate from configuration instead of hard-coding it.
    Application.targetFrameRate = Config.Current.Graphics.MothershipMaxFPS;
  }

  /// <summary>
  /// Tears down in reverse: the base first, then the container is told of deinitialisation, then
  /// the static caches and input blocker are reset.
  /// </summary>
  public void OnFrameworkDestroyed()
  {
    base.OnFrameworkDestroyed();
    (this.container as ContextContainer).NotifyFrameworkDeinitialized();
    GlobalCache.CleanUp();
    MachinePartDarkenerCache.CleanUp();
    NguiInputBlocker.Reset();
  }

  /// <summary>
  /// Each added behaviour is injected exactly once here. An IComponent goes through the
  /// AddComponent override, which injects it; anything else is injected directly. IContextAware
  /// behaviours are also told they joined this context.
  /// </summary>
  public void OnMonoBehaviourAdded(MonoBehaviour behaviour)
  {
    if (behaviour is IComponent component)
      this.AddComponent(component);
    else
      this.container.Inject<MonoBehaviour>(behaviour);
    if (!(behaviour is IContextAware contextAware))
      return;
    contextAware.OnAddedToContext(this);
  }

  /// <summary>
  /// While the framework is closing, nothing is done at all. Otherwise components are unregistered
  /// and IContextAware behaviours are notified; non-component behaviours need no removal step.
  /// </summary>
  public void OnMonoBehaviourRemoved(MonoBehaviour behaviour)
  {
    if (FrameworkInfo.isClosing)
      return;
    if (behaviour is IComponent component)
      this.RemoveComponent(component);
    if (!(behaviour is IContextAware contextAware))
      return;
    contextAware.OnRemovedFromContext(this);
  }

  /// <summary>
  /// Injection happens before base registration, so the base receives a component whose
  /// dependencies are already set. Objects injected earlier by hand, such as PlatoonChatMotherShip,
  /// are injected a second time here.
  /// </summary>
  public override void AddComponent(IComponent component)
  {
    this.container.Inject<IComponent>(component);
    base.AddComponent(component);
  }

  /// <summary>
  /// Simply forwards to the base; there is no matching uninjection step.
  /// </summary>
  public override void RemoveComponent(IComponent component)
  {
    base.RemoveComponent(component);
  }
}
