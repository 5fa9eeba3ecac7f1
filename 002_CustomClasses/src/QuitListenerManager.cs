/// <summary>
/// Bound in the garage and battle scenes' containers; nothing in the scripts resolves or calls it.
/// </summary>
internal sealed class QuitListenerManager
{
}
