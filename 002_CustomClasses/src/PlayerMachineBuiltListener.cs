using System;
using Svelto.DataStructures;
using Svelto.IoC;
using UnityEngine;

/// <summary>
/// Fills in a machine's MachineInfo (size, seat offsets, centre of mass) while it is built, and
/// tells listeners when a robot is built and when the local player is registered.
/// </summary>
internal sealed class PlayerMachineBuiltListener
{
	[Inject(true)]
	internal PlayerMachineInfo playerMachineInfo { private get; set; }

	public event Action<int> OnPlayerRegisterred = delegate { };
	public event Action<GameObject, MachineInfo, bool> OnPlayerRobotBuilt = delegate { };

	/// <summary>
	/// The cubes are in place but the machine has no physics yet. drivingSeatInstance may be null
	/// for a machine without a pilot seat; the seat offsets are then left as they are.
	/// </summary>
	public void PlayerRobotPartBuilt(IMachineMap machineMap, MachineInfo machineInfo, Transform drivingSeat, InstantiatedCube drivingSeatInstance,
		FasterList<InstantiatedCube> allCubes, bool hasMegaseat)
	{
		machineInfo.DrivingSeat = drivingSeat;
		machineInfo.hasMegaseat = hasMegaseat;

		Vector3 center;
		float size, height;
		playerMachineInfo.CalculateMachineSize(machineMap, allCubes, TargetType.Player, out center, out size, out height);
		machineInfo.MachineCenter = center;
		machineInfo.MachineSize = size;
		machineInfo.MachineHeight = height;

		if (drivingSeatInstance == null)
			return;

		float top, bottom, back;
		playerMachineInfo.CalculatePilotSeatToMachineTop(drivingSeatInstance, allCubes, TargetType.Player, out top, out bottom, out back,
			ref machineInfo.maxCubeY, ref machineInfo.minCubeY, ref machineInfo.minCubeZ);
		machineInfo.MachineTopOffset = top;
		machineInfo.MachineBottomOffset = bottom;
		machineInfo.MachineBackOffset = back;
	}

	public void SetMachineCOMValues(Rigidbody rigidbody, MachineInfo machineInfo)
	{
		machineInfo.InitialCenterOfMass = rigidbody.centerOfMass;

		float comTop, comBottom;
		playerMachineInfo.CaluclateCOMToMachineTop(rigidbody.centerOfMass, machineInfo.maxCubeY, machineInfo.minCubeY, TargetType.Player, out comTop, out comBottom);
		machineInfo.MachineCOMTopOffset = comTop;
		machineInfo.MachineCOMBottomOffset = comBottom;
	}

	/// <summary>
	/// The machine has its physics body; primaryMachine is true for the player's main robot.
	/// </summary>
	public void PlayerRobotBuilt(FasterList<Transform> allCubeTransforms, RBEntity rbEntity, MachineInfo machineInfo, bool primaryMachine, int machineId)
	{
		SetMachineCOMValues(rbEntity.rigidBody, machineInfo);
		OnPlayerRobotBuilt(rbEntity.rigidBody.gameObject, machineInfo, primaryMachine);
	}

	public void LocalPlayerRegisterred(int playerId)
	{
		OnPlayerRegisterred(playerId);
	}
}
