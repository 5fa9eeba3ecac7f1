/// <summary>
/// Left, right and middle mouse buttons, numbered zero to two.
/// </summary>
public enum MouseButton
{
    LEFT,
    RIGHT,
    MIDDLE
}
