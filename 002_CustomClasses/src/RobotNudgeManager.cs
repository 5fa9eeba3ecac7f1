using CustomClasses;
using Framework.ES;
using Svelto.IoC;

/// <summary>
/// Moves the whole garage robot one grid step along an axis when the player presses a nudge key,
/// unless that would push a cube out of the grid.
/// </summary>
internal sealed class RobotNudgeManager : IComponent, IHandleEditingInput, IInputComponent
{
	[Inject(true)] internal IMachineMap machineMap { private get; set; }
	[Inject(true)] internal MachineMover machineMover { private get; set; }

	public void HandleEditingInput(InputEditingData data)
	{
		Int3 translation = new Int3((int)data[EditingInputAxis.NUDGE_ROBOT_X], (int)data[EditingInputAxis.NUDGE_ROBOT_Y], (int)data[EditingInputAxis.NUDGE_ROBOT_Z]);
		if (translation.Equals(Int3.zero) || !FitsInGrid(translation))
			return;

		machineMover.MoveValidCubesSilently(machineMap.GetAllInstantiatedCubes(), translation);
	}

	bool FitsInGrid(Int3 translation)
	{
		Byte3 size = machineMap.GridSize();
		foreach (InstantiatedCube cube in machineMap.GetAllInstantiatedCubes())
		{
			Int3 moved = (Int3)cube.gridPos + translation;
			if (moved.x < 0 || moved.y < 0 || moved.z < 0 || moved.x >= size.x || moved.y >= size.y || moved.z >= size.z)
				return false;
		}
		return true;
	}
}
