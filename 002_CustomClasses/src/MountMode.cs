/// <summary>
/// Three mount modes, vertical, horizontal and free, numbered zero to two.
/// </summary>
public enum MountMode
{
    MountVertical,
    MountHorizontal,
    Free
}
