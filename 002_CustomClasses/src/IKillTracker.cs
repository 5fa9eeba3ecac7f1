/// <summary>
/// Tracks kills in a match; multiplayer and single player each bind their own.
/// </summary>
internal interface IKillTracker
{
}
