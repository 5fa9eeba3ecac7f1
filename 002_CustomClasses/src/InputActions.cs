/// <summary>
/// Names of the Rewired input actions the game reads or adds.
/// </summary>
internal static class InputActions
{
    public const string QUIT_INPUT_AXIS_NAME = "Quit";
    public const string SPOT_AXIS_NAME = "Spot";
    public const string PLACE_CUBE_AXIS_NAME = "Fire 1";
    public const string TOGGLE_UI = "ToggleUI";
    public const string TAKE_SCREENSHOT = "TakeScreenshot";
    public const string RAILGUN_RELOAD_AXIS_NAME = "RailReload";
    public const string NANO_INTELIGENT_AIM_AXIS_NAME = "NanoIntelligentAimToggle";
    public const string OPEN_SCOREBOARD = "OpenScoreboard";
    public const string REPLAY_SLOWDOWN = "ReplaySlowDown";
    public const string REPLAY_SPEEDUP = "ReplaySpeedUp";
    public const string REPLAY_PAUSE = "ReplayPause";
    public const string AR_BLINK = "ARBlink";
    public const string UNDO_ACTION = "UndoAction";
    public const string OPEN_ROBOT_SWITCHER = "OpenRobotSwitcher";
    public const string TOGGLE_PAINT_MODE = "TogglePaintMode";
    public const string PAINT_BRUSH = "PaintBrush";
    public const string PAINT_BUCKET = "PaintBucket";
    public const string DISABLE_LEGS = "DisableLegs";
    public const string SPRINT = "Sprint";
    public const string DISABLE_CAMERA = "DisableCamera";
}
