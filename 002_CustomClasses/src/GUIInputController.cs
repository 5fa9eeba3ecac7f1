/*
 * Tracks which registered GUI screen is open and moves the rest of the UI state along with it.
 * Displays are registered once by screen type, and ChangeScreenState is the single path for
 * showing, toggling and closing them. On each successful change it sets the top bar style,
 * shortcut mode, blur, cursor lock, open/close sound and the static
 * ToggleUIController.IsScreenOpen flag, then raises OnScreenStateChange. ToggleScreenViaShortcut
 * filters key-driven requests through the current shortcut mode before calling it, and while an
 * error dialogue is reported visible every request is dropped.
 */
using System;
using System.Collections.Generic;
using CustomClasses.UI;
using Fabric;
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;

internal sealed class GUIInputController : IWaitForFrameworkInitialization
{
    /// <summary>
    /// Raised after a screen has been shown or the screens closed, once the shared state has been
    /// updated.
    /// </summary>
    public event Action OnScreenStateChange = delegate {  };
    /// <summary>
    /// Raised with the requested screen whenever its Show() returns anything other than
    /// GUIShowResult.Showed.
    /// </summary>
    public event Action<GuiScreens> OnFailShowScreen = delegate {  };

    private Dictionary<GuiScreens, IGUIDisplay> _guiScreens = new Dictionary<GuiScreens, IGUIDisplay>();
    private ShortCutMode _currentShortCutMode;
    /// <summary>
    /// Set through ShowingErrorDialogue; while true, ChangeScreenState ignores every request.
    /// </summary>
    private bool _errorWindowVisible;

    [Inject(true)] public BlurEffectController blurEffectController { private get; set; }
    [Inject(true)] public TopBarDisplay topBarDisplay { private get; set; }
    [Inject(true)] public ICursorMode cursorMode { private get; set; }
    [Inject(true)] public ChatDisplay chatDisplay { private get; set; }

    public void OnFrameworkInitialized()
    {
        ToggleUIController.IsScreenOpen = false;
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException on a repeated screenType, so each screen type can be
    /// registered only once.
    /// </summary>
    public void AddDisplayScreens(IGUIDisplay[] displays)
    {
        foreach (var display in displays)
        {
            _guiScreens.Add(display.screenType, display);
        }
    }

    public void SetShortCutMode(ShortCutMode shortCutMode)
    {
        _currentShortCutMode = shortCutMode;
    }

    public ShortCutMode GetShortCutMode()
    {
        return _currentShortCutMode;
    }

    /// <summary>
    /// Hints are allowed while the cursor is locked, as it is after every close, or when the first
    /// active screen found is the top bar.
    /// </summary>
    public bool AreHintsAllowed()
    {
        if (cursorMode.currentMode == Mode.Lock)
            return true;
        if (GetActiveScreen() == GuiScreens.TopBar)
            return true;
        return false;
    }

    /// <summary>
    /// Toggle shows an inactive screen and closes everything if it is already active; Show and Hide
    /// force one direction. A screen that was never registered throws KeyNotFoundException on
    /// lookup.
    /// </summary>
    public void ChangeScreenState(GuiScreens newScreen, GuiInputType inputType = GuiInputType.Toggle)
    {
        if (_errorWindowVisible)
            return;

        // Toggling pause closes whatever is open instead of stacking the pause menu on it: once
        // every screen is hidden, the recursive Hide call finds nothing active and runs the close
        // path. If nothing was open, or a display refused to hide, the pause menu is shown
        // instead.
        if (newScreen == GuiScreens.PauseMenu && inputType == GuiInputType.Toggle)
        {
            if (HideActiveScreens(GuiScreens.None))
            {
                ChangeScreenState(GuiScreens.None, GuiInputType.Hide);
                return;
            }
            
            ChangeScreenState(GuiScreens.PauseMenu, GuiInputType.Show);
            return;
        }
        
        // Close path, taken for None, an explicit Hide, or a Toggle of a screen that is already
        // active.
        if (newScreen == GuiScreens.None || inputType == GuiInputType.Hide || inputType == GuiInputType.Toggle && _guiScreens[newScreen].IsActive())
        {
            // Shared state is reset only if something was hidden or nothing was open; if a display
            // refuses to hide, that screen stays up and cursor, blur and shortcut mode are left as
            // they were.
            if (HideActiveScreens(GuiScreens.None) || GetActiveScreen() == GuiScreens.None)
            {
                if (topBarDisplay != null)
                    topBarDisplay.SetDisplayStyle(TopBarStyle.Default);
                _currentShortCutMode = ShortCutMode.AllShortCuts;
                blurEffectController.EnableEffect(false);
                ChangeCursorMode(Mode.Lock);
                if (newScreen != GuiScreens.DummyScreen)
                    PlayScreenCloseSound(newScreen);

                ToggleUIController.IsScreenOpen = false;
                OnScreenStateChange();
            }
        }
        else
        {
            switch (inputType)
            {
                case GuiInputType.Toggle:
                    if (_guiScreens[newScreen].IsActive())
                        break;
                    
                    goto case GuiInputType.Show;

                case GuiInputType.Show:
                {
                    GUIShowResult result;
                    // Show() is asked first, and other screens are hidden only after it reports
                    // Showed, so a failed show leaves the current screen open.
                    if ((result = _guiScreens[newScreen].Show()) == GUIShowResult.Showed)
                    {
                        HideActiveScreens(newScreen);
                        if (topBarDisplay != null)
                            topBarDisplay.SetDisplayStyle(_guiScreens[newScreen].topBarStyle);
                        _currentShortCutMode = _guiScreens[newScreen].shortCutMode;
                        blurEffectController.EnableEffect(_guiScreens[newScreen].isScreenBlurred);
                        ChangeCursorMode(Mode.Free);

                        if (newScreen != GuiScreens.DummyScreen)
                            PlayScreenOpenSound(newScreen);

                        ToggleUIController.IsScreenOpen = true;
                        OnScreenStateChange();
                    }
                    else
                    {
                        OnFailShowScreen(newScreen);
                        // NotShowed closes everything through the Hide path; any other non-Showed
                        // result only raises OnFailShowScreen.
                        if (result == GUIShowResult.NotShowed)
                            ChangeScreenState(GuiScreens.None, GuiInputType.Hide);
                    }
                    break;
                }
            }
        }
    }

    private void PlayScreenOpenSound(GuiScreens screen)
    {
        // Audio errors are logged and swallowed so the caller still sets IsScreenOpen and raises
        // OnScreenStateChange afterwards.
        try
        {
            switch (screen)
            {
                case GuiScreens.BattleCountdown:
                case GuiScreens.PracticeMode:
                    Fabric.EventManager.Instance.PostEvent(AudioFabricEvent.Name(AudioFabricGameEvents.UIMenuOpen), EventAction.StopSound);
                    Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.UIShopOpen);
                    break;
                case GuiScreens.Chat:
                    Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.UIChatOpen);
                    break;
                default:
                    Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.UIMenuOpen);
                    break;
            }
        }
        catch (Exception e)
        {
            Utility.Console.LogError(e);
        }
    }
    
    private void PlayScreenCloseSound(GuiScreens screen)
    {
        try
        {
            switch (screen)
            {
                case GuiScreens.BattleCountdown:
                    Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.UIMenuClosed);
                    break;
                case GuiScreens.Chat:
                    Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.UIChatClosed);
                    break;
                default:
                    Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.UIMenuClosed);
                    break;
            }
        }
        catch (Exception e)
        {
            Utility.Console.LogError(e);
        }
    }

    /// <summary>
    /// AllShortCuts toggles any screen, OnlyGUINoSwitching toggles all but BattleCountdown, OnlyEsc
    /// reacts only to the pause screen, AnyKeyClear closes everything whatever screen is passed,
    /// and any other mode ignores the request.
    /// </summary>
    public void ToggleScreenViaShortcut(GuiScreens screen)
    {
        if (_currentShortCutMode == ShortCutMode.AllShortCuts)
            ChangeScreenState(screen, GuiInputType.Toggle);
        else if (_currentShortCutMode == ShortCutMode.OnlyGUINoSwitching)
        {
            if (screen != GuiScreens.BattleCountdown)
                ChangeScreenState(screen, GuiInputType.Toggle);
        }
        else if (_currentShortCutMode == ShortCutMode.OnlyEsc)
        {
            if (screen == GuiScreens.PauseMenu)
            {
                // With a screen open, Esc closes it (None with Toggle takes the close path) rather
                // than opening the pause menu over it.
                if (GetActiveScreen() == GuiScreens.None)
                    ChangeScreenState(screen, GuiInputType.Toggle);
                else
                    ChangeScreenState(GuiScreens.None, GuiInputType.Toggle);
            }
        }
        else if (_currentShortCutMode == ShortCutMode.AnyKeyClear)
        {
            ChangeScreenState(GuiScreens.None, GuiInputType.Hide);
        }
    }

    /// <summary>
    /// Returns the first active display that dictionary enumeration yields, or None; if several are
    /// active only one is reported.
    /// </summary>
    public GuiScreens GetActiveScreen()
    {
        foreach (var screen in _guiScreens)
        {
            if (screen.Value.IsActive())
                return screen.Key;
        }

        return GuiScreens.None;
    }

    /// <summary>
    /// Push and pop happen only on a real change of mode, so when one screen replaces another the
    /// free-mode push is not repeated.
    /// </summary>
    private void ChangeCursorMode (Mode newMode)
    {
        if (newMode != cursorMode.currentMode)
        {
            if (newMode == Mode.Free)
                cursorMode.PushFreeMode();
            else
                cursorMode.PopFreeMode();
        }
    }

    /// <summary>
    /// Returns true only if at least one screen was hidden and excludeScreen was not active. It
    /// returns false as soon as a Hide() refuses, leaving later screens open. With nothing open it
    /// also returns false, which is why the close path checks GetActiveScreen as well.
    /// </summary>
    private bool HideActiveScreens(GuiScreens excludeScreen)
    {
        bool hiddenSomeOtherScreen = false;
        bool screenCantBeHidden = false;

        foreach (KeyValuePair<GuiScreens, IGUIDisplay> screen in _guiScreens)
            if (screen.Value.IsActive())
            {
                if (screen.Key != excludeScreen)
                {
                    if (screen.Value.Hide())
                    {
                        hiddenSomeOtherScreen = true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                    screenCantBeHidden = true;
            }

        return (hiddenSomeOtherScreen && !screenCantBeHidden);
    }

    public void ShowingErrorDialogue (bool showing)
    {
        _errorWindowVisible = showing;
    }
}
