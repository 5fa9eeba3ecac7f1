/// <summary>
/// Held by the game server warning command for its error dialog; it has no state of its own.
/// </summary>
internal sealed class GenericErrorDialogueController
{
}
