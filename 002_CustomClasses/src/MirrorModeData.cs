/// <summary>
/// Static mutable mirror-mode flag and two integer offsets, which start as false and zero.
/// </summary>
public static class MirrorModeData
{
    public static bool Enabled;
    public static int centerOffset;
    public static int fullLineOffset;
}
