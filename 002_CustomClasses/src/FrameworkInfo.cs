/// <summary>
/// Two static flags for closing and world switching, both false at start.
/// </summary>
internal static class FrameworkInfo
{
    internal static bool isClosing;
    internal static bool isWorldSwitching;
}
