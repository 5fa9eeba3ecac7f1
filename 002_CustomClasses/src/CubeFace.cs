/// <summary>
/// Values are implicit 0–6, so reordering changes them. Other covers anything besides the six
/// faces.
/// </summary>
public enum CubeFace
{
    Up,
    Down,
    Front,
    Back,
    Right,
    Left,
    Other
}
