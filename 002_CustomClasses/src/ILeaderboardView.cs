/// <summary>
/// View that shows a loading state and switches a locked state on or off.
/// </summary>
public interface ILeaderboardView
{
    void SetLeaderboardAsLoading();
    void SetLeaderboardLocked(bool locked);
}
