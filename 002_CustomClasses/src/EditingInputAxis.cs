/// <summary>
/// Numbers the robot-editing input actions from 0 (rotate cube) to 9 (undo).
/// </summary>
public enum EditingInputAxis : int
{
    ROTATE_CUBE = 0,
    QUIT = 1,
    MIRROR_MODE = 2,
    MOVE_MIRROR_LINE = 3,
    NUDGE_ROBOT_X = 4,
    NUDGE_ROBOT_Y = 5,
    NUDGE_ROBOT_Z = 6,
    MULTIPLIER = 7,
    TOGGLE_COM_WIDGET = 8,
    UNDO = 9,
}
