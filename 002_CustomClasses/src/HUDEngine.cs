using Framework.ES;
using Framework.Tick;
using Simulation;
using Svelto.Context;
using Svelto.IoC;
using Svelto.ServiceLayer;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Decides which HUD elements are active from the UI toggle, world switching, obstructors, the
/// countdown and the active screen, and rebuilds elements on resolution change.
/// </summary>
internal sealed class HUDEngine : IEngine, IInitialize, IWaitForFrameworkInitialization, IWaitForFrameworkDestruction, ITickable
{
    [Inject(true)]
    internal ITicker ticker { get; private set; }

    [Inject(true)]
    internal IGameObjectFactory goFactory { get; private set; }

    [Inject(true)]
    internal LobbyGameStartPresenter gameStartPresenter { get; private set; }

    [Inject(true)]
    internal GameStartDispatcher gameStartDispatcher { get; private set; }

    [Inject(true)]
    internal GUIInputController guiInputController { get; private set; }

    [Inject(true)]
    internal IServiceRequestFactory serviceFactory { get; private set; }

    [Inject(true)]
    internal IDispatchWorldSwitching worldSwitching { get; private set; }

    private bool _uiEnabled = true;

    private readonly Svelto.DataStructures.FasterList<IHUD> _hudElements = new Svelto.DataStructures.FasterList<IHUD>();

    /// <summary>
    /// Static so the static AddObstructor and RemoveObstructor can reach it; reset on injection and
    /// on destruction so a new engine starts unobstructed.
    /// </summary>
    private static int _HudObstructorCount = 0;
    public static bool IsObstructed
    {
        get { return _HudObstructorCount > 0; }
    }

    /// <summary>
    /// Single live instance used by the static entry points; while it is null those calls do
    /// nothing.
    /// </summary>
    private static HUDEngine _Inst;

    private bool _isWorldSwitching;
    private bool _isSimulation;

    private int _prevScreenWidth;
    private int _prevScreenHeight;

    //defaults for guis that don't specify their own whitelists (most guis should just use this)
    internal static readonly GuiScreens[] defaultAllowedScreens = { GuiScreens.Chat, GuiScreens.None };

    public HUDEngine()
    {
        // Captures the starting size so the first Tick does not report a resolution change.
        this._prevScreenWidth = Screen.width;
        this._prevScreenHeight = Screen.height;
    }

    public void OnDependenciesInjected()
    {
        _Inst = this;
        _HudObstructorCount = 0;
    }

    private void OnGameStart()
    {
        TaskRunner.Instance.Run(this.UpdateVisibilityDelayed());
    }

    internal void SetSimulation()
    {
        this._isSimulation = true;
    }

    private IEnumerator UpdateVisibilityDelayed()
    {
        // Deferred to end of frame so the pass sees the state after this frame's building and
        // registration.
        yield return WaitCache.WaitForEndOfFrame();
        this.UpdateElementsVisibility();
    }

    bool hudsAreSpawned;
    public void OnFrameworkInitialized()
    {
        // Guard: subscriptions and HUD building run only on the first call.
        if (this.hudsAreSpawned)
        {
            return;
        }

        this.guiInputController.OnScreenStateChange += this.OnScreenStateChanged; //scene is ready here, can register
        this.worldSwitching.OnStartWorldSwitch += this.OnStartWorldSwitch;

        if (!this._isSimulation)
        {
            this.BuildEditor();
        }
        else
        {
            this.BuildSimulation();
            // In simulation, visibility is evaluated again when the game starts, which covers HUDs
            // gated on the countdown.
            this.gameStartDispatcher.Register(this.OnGameStart);
        }

        TaskRunner.Instance.Run(this.UpdateVisibilityDelayed());
        this.hudsAreSpawned = true;
    }

    public void OnFrameworkDestroyed()
    {
        _Inst = null;
        _HudObstructorCount = 0;
    }

    private void BuildSimulation()
    {
        if (AssetBundleContainer.bundles.ContainsKey("CustomUI"))
        {
            //instantiate nano hint
            this.BuildGameObjectHUD(AssetBundleContainer.LoadGameObject("NanoSmartAimHint", "CustomUI"), WorldSwitching.GetGameState() == GameState.Simulation);
            //instantiate team counter
            this.BuildGameObjectHUD(AssetBundleContainer.LoadGameObject("HUD_Normal_GameStats", "CustomUI"), GameModeUtil.IsBattleArenaStyle(WorldSwitching.GetGameModeType()) && WorldSwitching.IsMultiplayer());
            this.BuildGameObjectHUD(AssetBundleContainer.LoadGameObject("HUD_TeamDeathMatch", "CustomUI"), GameModeUtil.IsTeamDeathmatchStyle(WorldSwitching.GetGameModeType()) && WorldSwitching.IsMultiplayer());
        }
        if (AssetBundleContainer.bundles.ContainsKey("RobotSelector"))
        {
            this.BuildGameObjectHUD(AssetBundleContainer.LoadGameObject("RobotSelectorStatusHint", "RobotSelector"), MachineSwitcherInfo.Enabled);
        }
    }

    private void BuildEditor()
    {
        if (AssetBundleContainer.bundles.ContainsKey("CustomUI"))
        {
            this.BuildGameObjectHUD(AssetBundleContainer.LoadGameObject("Editor_ComWidget", "CustomUI"));
            this.BuildGameObjectHUD(AssetBundleContainer.LoadGameObject("Editor_MachineStatsWidget", "CustomUI"), Config.Current.Mothership.ShowRobotInfo);
            this.BuildGameObjectHUD(AssetBundleContainer.LoadGameObject("Editor_CubeHotbar", "CustomUI"), Config.Current.Mothership.CubeHotbarEnabled);
            this.BuildGameObjectHUD(AssetBundleContainer.LoadGameObject("Editor_PlayerCountWidget", "CustomUI"), true);
            this.BuildGameObjectHUD(AssetBundleContainer.LoadGameObject("Editor_PaintModeDisplay", "CustomUI"), true);
        }

        // The robot selector widget is built inside the answer, so it may appear later than the
        // others. With a cached answer it is built during Execute.
        var reqAltData = this.serviceFactory.Create<ILoadAltMachineSelectionRequest>();
        reqAltData.SetAnswer(new ServiceAnswer<AltMachineSelectionData>(data =>
        {
            this.BuildGameObjectHUD(AssetBundleContainer.LoadGameObject("RobotSelectorEditor", "RobotSelector"), data.systemEnabled);
        }));
        reqAltData.Execute();
    }

    public void Tick(float deltaSec)
    {
        // Runs only when the width or height differs from the last seen value.
        if (this._prevScreenWidth != Screen.width || this._prevScreenHeight != Screen.height)
        {
            foreach (var hud in this._hudElements)
            {
                var resListener = hud as IHUDResolutionChangeListener;
                if (resListener != null)
                {
                    // Each listener is isolated so one failure does not stop the rest from being
                    // notified.
                    try
                    {
                        resListener.OnResolutionChanged(Screen.width, Screen.height);
                    }
                    catch (Exception ex)
                    {
                        Utility.Console.LogError(ex);
                    }
                }
            }
            // The stats widget is built again on every resolution change while it is enabled in
            // the editor.
            if (!this._isSimulation && AssetBundleContainer.bundles.ContainsKey("CustomUI") && Config.Current.Mothership.ShowRobotInfo)
            {
                this.BuildGameObjectHUD(AssetBundleContainer.LoadGameObject("Editor_MachineStatsWidget", "CustomUI"));
                Utility.Console.LogWarning("Rebuilding Editor_MachineStatsWidget");
            }
            this._prevScreenWidth = Screen.width;
            this._prevScreenHeight = Screen.height;
        }
    }

    /// <summary>
    /// Returns null when the prefab is missing or the prerequisite is false, and nothing is built.
    /// </summary>
    internal GameObject BuildGameObjectHUD(GameObject go, bool prerequisite = true, bool persistant = false)
    {
        if (go != null & prerequisite)
        {
            GameObject built = this.goFactory.Build(go);
            // A persistent element survives scene loads.
            if (persistant)
            {
                UnityEngine.Object.DontDestroyOnLoad(built);
            }
            return built;
        }
        return null;
    }

    /// <summary>
    /// Hides every element; this flag overrides all other rules in ShouldBeActive.
    /// </summary>
    private void OnStartWorldSwitch()
    {
        this._isWorldSwitching = true;
        this.UpdateElementsVisibility();
    }

    private void OnScreenStateChanged()
    {
        var activeScreen = this.guiInputController.GetActiveScreen();
        foreach (var hud in this._hudElements)
        {
            //update screen memory
            var screenChangeListener = hud as IHUDScreenChangeListener;
            if (screenChangeListener != null)
            {
                try
                {
                    // Listeners hear of the new screen before their visibility is set for it.
                    screenChangeListener.OnGuiScreenChanged(activeScreen);
                }
                catch (Exception ex)
                {
                    Utility.Console.LogError(ex);
                }
            }

            //berate the gameObject for its inactivity
            this.Internal_UpdateVisibility(hud, activeScreen);
        }
    }

    internal void UpdateElementsVisibility()
    {
        var activeScreen = this.guiInputController.GetActiveScreen();
        foreach (var hud in this._hudElements)
        {
            this.Internal_UpdateVisibility(hud, activeScreen);
        }
    }

    internal void UpdateVisibility(IHUD hud)
    {
        this.Internal_UpdateVisibility(hud, this.guiInputController.GetActiveScreen());
    }

    /// <summary>
    /// Exceptions are logged so one bad element does not abort a visibility pass.
    /// </summary>
    private void Internal_UpdateVisibility(IHUD hud, GuiScreens activeScreen)
    {
        try
        {
            hud.SetHudActive(this.ShouldBeActive(hud, activeScreen));
        }
        catch (Exception ex)
        {
            Utility.Console.LogError(ex);
        }

    }

    /// <summary>
    /// Any hiding rule wins, checked in order: UI off, world switching, element opt-out,
    /// obstruction, countdown still open. Only if none applies is the active screen checked against
    /// the whitelist.
    /// </summary>
    private bool ShouldBeActive(IHUD hud, GuiScreens activeScreen)
    {
        if (!this._uiEnabled)
        {
            return false;
        }
        if (this._isWorldSwitching)
        {
            return false;
        }
        if (!hud.ShouldBeVisible)
        {
            return false;
        }
        if (hud.CanBeObstructed && _HudObstructorCount > 0)
        {
            return false;
        }
        // A missing presenter skips the countdown rule entirely.
        if ((this.gameStartPresenter != null) && (!hud.VisibleInCountdown) && (!this.gameStartPresenter.hasBeenClosed))
        {
            return false;
        }

        var whitelist = hud.ScreenWhitelist;
        // An empty whitelist is treated like null, not as "no screens allowed".
        if (whitelist == null || whitelist.Length == 0)
        {
            whitelist = HUDEngine.defaultAllowedScreens;
        }

        return whitelist.Contains(activeScreen);
    }

    #region IEngine
    public Type[] AcceptedComponents()
    {
        return new Type[] { typeof(IHUD) };
    }

    /// <summary>
    /// A failed Build is logged and the element is still hidden and registered, so it takes part in
    /// later visibility passes.
    /// </summary>
    public void Add(IComponent obj)
    {
        var hud = obj as IHUD;
        if (hud != null)
        {
            try
            {
                hud.Build();
            }
            catch (Exception ex)
            {
                Utility.Console.Log(string.Format("[HUDEngine] Error building HUD {0}: {1}", obj.GetType().Name, ex.ToString()));
            }

            try
            {
                // Starts hidden; the next visibility pass decides whether it is shown.
                hud.SetHudActive(false);
            }
            catch(Exception ex)
            {
                Utility.Console.LogError(ex);
            }

            this._hudElements.Add(hud);
        }
    }

    public void Remove(IComponent obj)
    {
        var hud = obj as IHUD;
        if (hud != null)
        {
            // Detaches whichever tick interfaces the element implements before dropping it from
            // the list.
            var tickable = hud as ITickable;
            if (tickable != null)
            {
                this.ticker.Remove(tickable);
            }

            var physTick = hud as IPhysicallyTickable;
            if (physTick != null)
            {
                this.ticker.RemovePhysical(physTick);
            }

            var lateTick = hud as ILateTickable;
            if (lateTick != null)
            {
                this.ticker.RemoveLate(lateTick);
            }

            // Unordered removal changes list order, and no visibility logic depends on that order.
            this._hudElements.UnorderredRemove(hud);
        }
    }
    #endregion

    #region External Methods
    internal static void AddObstructor()
    {
        if (_Inst == null)
        {
            return;
        }
        // Every AddObstructor call needs a matching RemoveObstructor; elements that can be
        // obstructed stay hidden while the count is above zero.
        ++_HudObstructorCount;
        _Inst.UpdateElementsVisibility();
    }

    internal static void RemoveObstructor()
    {
        if (_Inst == null)
        {
            return;
        }
        --_HudObstructorCount;
        _Inst.UpdateElementsVisibility();
    }

    internal static void OnToggledUI(bool active)
    {
        if (_Inst != null)
        {
            _Inst._uiEnabled = active;
            _Inst.UpdateElementsVisibility();
        }
    }
    #endregion
}
