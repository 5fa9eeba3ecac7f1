/// <summary>
/// Immutable pair holding the points required for the next level and a CPU power value; the
/// parameterless constructor leaves both at zero.
/// </summary>
public sealed class LevelUpData
{
    internal readonly uint pointsRequiredToGetNextLevel;

    internal readonly uint cpuPower;

    internal LevelUpData()
    {
    }

    internal LevelUpData(uint _pointsRequired, uint _cpuPower)
    {
        pointsRequiredToGetNextLevel = _pointsRequired;
        cpuPower = _cpuPower;
    }
}
