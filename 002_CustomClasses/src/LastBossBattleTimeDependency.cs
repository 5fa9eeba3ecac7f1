/// <summary>
/// Seconds left before each boss battle kind can be played again.
/// </summary>
internal sealed class LastBossBattleTimeDependency
{
    public float challengeCooldown;
    public float megabossCooldown;
    public float megabotCooldown;

    public LastBossBattleTimeDependency(float _challengeCooldown, float _megabossCooldown, float _megabotCooldown)
    {
        challengeCooldown = _challengeCooldown;
        megabossCooldown = _megabossCooldown;
        megabotCooldown = _megabotCooldown;
    }
}
