/// <summary>
/// Bound in the garage scene's container; nothing in the scripts resolves or calls it.
/// </summary>
internal sealed class MachineEditorGraphUpdater
{
}
