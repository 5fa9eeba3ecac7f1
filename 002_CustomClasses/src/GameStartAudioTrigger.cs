/// <summary>
/// Bound in the battle scene's container; nothing in the scripts resolves or calls it.
/// </summary>
internal sealed class GameStartAudioTrigger
{
}
