using Framework.Tick;
using Mothership;
using Svelto.IoC;
using UnityEngine;

/// <summary>
/// Each frame, follows the editor camera's ray through the screen centre cell by cell over the
/// robot's grid to the first cube of the robot or the garage floor it meets. The empty cell before
/// it is where the ghost cube stands and a fired cube goes, attached to the cube (or floor) met.
/// </summary>
internal sealed class CubeCaster : ICubeCaster, ITickable, IInitialize
{
	const int MAX_CELLS = 256;

	[Inject(true)] internal IMachineMap machineMap { private get; set; }
	[Inject(true)] internal ICubeHolder cubeHolder { private get; set; }
	[Inject(true)] internal GhostCubeController ghostCube { private get; set; }
	[Inject(true)] internal CubeRaycastInfo raycastInfo { private get; set; }

	bool _hit;
	bool _intersectsCubes;
	bool _intersectsGhost;

	public bool canPlace { get { return _hit && isEnoughSpace && !outSideTheGrid; } }
	public bool isEnoughSpace { get { return !_intersectsCubes && !ghostIntersectsFloor && !_intersectsGhost; } }
	public bool ghostIntersectsFloor { get; private set; }
	public bool outSideTheGrid { get; private set; }
	/// <summary>
	/// The grid is walked along its own axes, so every face met is axis aligned.
	/// </summary>
	public bool axisAlligned { get { return true; } }
	/// <summary>
	/// From the cell met to the ghost's cell: the normal of the face the ray entered by.
	/// </summary>
	public Int3 displacement { get; private set; }
	public bool changingCube { get; set; }

	public void SetGhostIntersects(bool cubes, bool floor, bool ghost)
	{
		_intersectsCubes = cubes;
		ghostIntersectsFloor = floor;
		_intersectsGhost = ghost;
	}

	public void OnDependenciesInjected()
	{
		ghostCube.cubeCaster = this;
	}

	public void Tick(float deltaSec)
	{
		Camera camera = Camera.main;
		_hit = camera != null && Cast(camera.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f)));
		if (!_hit)
			raycastInfo.UpdateInfo(default(RaycastHit), default(Byte3), null);
	}

	bool Cast(Ray ray)
	{
		MachineScale.MachineScaleData scale = MachineScale.Get(TargetType.Player);
		Vector3 origin = ray.origin / scale.levelScale;
		Vector3 dir = ray.direction;
		Int3 cell = new Int3(Mathf.FloorToInt(origin.x), Mathf.FloorToInt(origin.y), Mathf.FloorToInt(origin.z));
		Int3 step = new Int3(dir.x > 0f ? 1 : -1, dir.y > 0f ? 1 : -1, dir.z > 0f ? 1 : -1);
		// The ray's length to the next cell border on each axis, and from one border to the next.
		Vector3 next = new Vector3(Border(origin.x, cell.x, dir.x), Border(origin.y, cell.y, dir.y), Border(origin.z, cell.z, dir.z));
		Vector3 delta = new Vector3(Across(dir.x), Across(dir.y), Across(dir.z));
		for (int i = 0; i < MAX_CELLS; i++)
		{
			Int3 previous = cell;
			float t;
			Vector3 normal;
			if (next.x <= next.y && next.x <= next.z)
			{
				t = next.x;
				next.x += delta.x;
				cell.x += step.x;
				normal = new Vector3(-step.x, 0f, 0f);
			}
			else if (next.y <= next.z)
			{
				t = next.y;
				next.y += delta.y;
				cell.y += step.y;
				normal = new Vector3(0f, -step.y, 0f);
			}
			else
			{
				t = next.z;
				next.z += delta.z;
				cell.z += step.z;
				normal = new Vector3(0f, 0f, -step.z);
			}
			if (float.IsInfinity(t))
				return false;

			MachineCell met = InByteRange(cell) ? machineMap.GetCellAt(new Byte3(cell)) : null;
			bool floor = cell.y < 0 && normal.y > 0f;
			if (met == null && !floor)
				continue;

			RaycastHit hit = new RaycastHit { point = ray.origin + ray.direction * (t * scale.levelScale), normal = normal, distance = t * scale.levelScale };
			Byte3 ghostCell = new Byte3(previous);
			raycastInfo.UpdateInfo(hit, new Byte3(cell), met != null ? met.info : null);
			displacement = new Int3(normal);
			Byte3 size = machineMap.GridSize();
			outSideTheGrid = !InByteRange(previous) || previous.x >= size.x || previous.y >= size.y || previous.z >= size.z;
			SetGhostIntersects(!outSideTheGrid && machineMap.GetCellAt(ghostCell) != null, previous.y < 0, false);
			ghostCube.gridPos = ghostCell;
			ghostCube.adjacentGridPos = new Byte3(cell);
			ghostCube.cubeUp = FaceOf(normal);
			ghostCube.currentCube = cubeHolder.selectedCubeID;
			ghostCube.rotation = cubeHolder.currentRotation;
			return true;
		}
		return false;
	}

	static float Border(float origin, int cell, float dir)
	{
		if (dir == 0f)
			return float.PositiveInfinity;
		return ((dir > 0f ? cell + 1 : cell) - origin) / dir;
	}

	static float Across(float dir)
	{
		return dir == 0f ? float.PositiveInfinity : Mathf.Abs(1f / dir);
	}

	static bool InByteRange(Int3 cell)
	{
		return cell.x >= 0 && cell.x <= byte.MaxValue && cell.y >= 0 && cell.y <= byte.MaxValue && cell.z >= 0 && cell.z <= byte.MaxValue;
	}

	static CubeFace FaceOf(Vector3 normal)
	{
		if (normal.y != 0f)
			return normal.y > 0f ? CubeFace.Up : CubeFace.Down;
		if (normal.z != 0f)
			return normal.z > 0f ? CubeFace.Front : CubeFace.Back;
		return normal.x > 0f ? CubeFace.Right : CubeFace.Left;
	}
}
