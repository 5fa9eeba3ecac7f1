/// <summary>
/// Bound for the team base stats; it has no state of its own.
/// </summary>
internal sealed class TeamBaseStatsPresenter
{
}
