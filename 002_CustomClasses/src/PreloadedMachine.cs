using System.Collections.Generic;
using Svelto.DataStructures;
using UnityEngine;

/// <summary>
/// Everything built for one machine before it spawns: its model, cubes, map, physics bodies,
/// weapons and renderers, kept until the machine is registered and shown.
/// </summary>
internal sealed class PreloadedMachine
{
	public int machineId;
	public MachineModel machineModel;
	public MachineMap machineMap;
	public MachineCluster machineCluster;
	public MachineInfo machineInfo = new MachineInfo();
	public bool hasMegaseat;

	public GameObject machineBoard;
	public Transform drivingSeat;
	public FasterList<InstantiatedCube> allCubes;
	public FasterList<Transform> allCubeTransforms;
	public List<RBEntity> rbData = new List<RBEntity>();

	public Dictionary<uint, InstantiatedWeapon> weaponList;
	public WeaponRaycast weaponRaycast;
	public Simulation.IWeaponManager fireTiming;
	public List<MachineInputWrapperRemoteClient> inputWrappers;

	public Renderer[] allRenderers;
	public UIWidget[] allWidgets;

	/// <summary>
	/// A frozen body keeps its collisions but is never moved by physics (team bases, towers).
	/// </summary>
	public void setRigidbodyValues(bool isKinematic, bool freeze)
	{
		for (int i = 0; i < rbData.Count; i++)
		{
			Rigidbody rigidbody = rbData[i].rigidBody;
			rigidbody.isKinematic = isKinematic;
			rigidbody.constraints = freeze ? RigidbodyConstraints.FreezeAll : default(RigidbodyConstraints);
		}
	}
}
