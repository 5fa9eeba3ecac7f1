/// <summary>
/// Bound for the developer message panel; it has no state of its own.
/// </summary>
internal sealed class DevMessagePresenter
{
}
