/// <summary>
/// Built for battles with team bases so the base audio GUI exists; it has no state of its own.
/// </summary>
internal sealed class TeamBaseAudioGui
{
}
