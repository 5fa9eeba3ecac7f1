/// <summary>
/// Where the editor's ghost cube stands now: the cell a fired cube goes to, the placed neighbour it
/// attaches to, its up face, the selected cube, its turn and the caster that found the cell.
/// </summary>
internal sealed class GhostCubeController
{
	internal Byte3 gridPos;
	internal Byte3 adjacentGridPos;
	internal CubeFace cubeUp;
	internal CubeTypeID currentCube;
	internal int rotation;
	internal CubeCaster cubeCaster;
}
