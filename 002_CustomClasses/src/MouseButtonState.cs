/// <summary>
/// Five mouse button states, from UP at zero to DRAG at four.
/// </summary>
public enum MouseButtonState
{
    UP,
    DOWN,
    CLICK,
    DOUBLE_CLICK,
    DRAG
}
