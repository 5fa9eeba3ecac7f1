/// <summary>
/// Bound for the team base stats in normal mode; it has no state of its own.
/// </summary>
internal sealed class NormalModeTeamBaseStatsPresenter
{
}
