/// <summary>
/// Bound for the editor's ghost cube; it has no state of its own.
/// </summary>
internal sealed class GhostCubeController
{
}
