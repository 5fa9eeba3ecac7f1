/// <summary>
/// The tier whose scores are wanted and the friends to get them for.
/// </summary>
internal sealed class LeaderboardGetFriendScoresDependency
{
    public uint tier;
    public string[] friends;

    public LeaderboardGetFriendScoresDependency(uint _tier, string[] _friends)
    {
        tier = _tier;
        friends = _friends;
    }
}
