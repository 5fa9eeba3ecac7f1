/// <summary>
/// Six shortcut modes, from NoKeyboardInputAllowed at zero to Off at five.
/// </summary>
public enum ShortCutMode
{
    NoKeyboardInputAllowed,
    OnlyEsc,
    OnlyGUINoSwitching,
    AllShortCuts,
    AnyKeyClear,
    Off
}
