/// <summary>
/// Marks a cube behaviour whose cube must not be merged into a combined mesh.
/// </summary>
public interface ISkipCubeCombining
{
}
