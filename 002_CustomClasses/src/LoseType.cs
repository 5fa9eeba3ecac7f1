/// <summary>
/// Three lose types, team defeat, robot destroyed and teleport out, numbered zero to two.
/// </summary>
public enum LoseType
{
    TeamDefeat,
    RobotDestroyed,
    TeleportOut
}
