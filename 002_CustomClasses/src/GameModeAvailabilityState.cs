/// <summary>
/// Availability states numbered 0 to 6 for the locked cases, with Enabled as 7.
/// </summary>
public enum GameModeAvailabilityState : int
{
    MegabotLocked = 0,
    MegaSeatLocked = 1,
    CpuLocked = 2,
    CooldownLocked = 3,
    RankLocked = 4,
    TierLocked = 5,
    PlatoonLocked = 6,
    Enabled = 7,
}
