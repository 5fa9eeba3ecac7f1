using Svelto.IoC;
using UnityEngine;

/// <summary>
/// Hides the robot standing in the garage, e.g. while the robot shop is open; the garage builds it
/// again afterwards.
/// </summary>
internal sealed class MachineUpdater
{
	[Inject(true)]
	internal IMachineMap machineMap { private get; set; }

	public void HideCurrentMachine()
	{
		foreach (InstantiatedCube cube in machineMap.GetAllInstantiatedCubes())
		{
			GameObject cubeObject = machineMap.GetCubeAt(cube.gridPos);
			if (cubeObject != null)
				cubeObject.SetActive(false);
		}
	}
}
