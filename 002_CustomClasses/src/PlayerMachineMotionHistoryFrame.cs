using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Where a remote machine was at one moment: the state of each of its rigidbodies and where its
/// weapons aimed.
/// </summary>
internal sealed class PlayerMachineMotionHistoryFrame : PlayerHistoryFrame
{
	public struct WeaponRaycastState
	{
		public Vector3 targetPoint;
	}

	public MachineMotionDependency.RBState[] rbStates = new MachineMotionDependency.RBState[0];
	public WeaponRaycastState weaponRaycast;

	public PlayerMachineMotionHistoryFrame()
	{
	}

	/// <summary>
	/// From a motion update when one is given, otherwise from the bodies as they are now.
	/// </summary>
	public PlayerMachineMotionHistoryFrame(List<RBEntity> rbData, MachineMotionDependency motion)
	{
		if (motion != null)
		{
			rbStates = new[] { motion.rbState };
			weaponRaycast.targetPoint = motion.targetPoint;
			timeStamp = motion.time;
			return;
		}

		rbStates = new MachineMotionDependency.RBState[rbData.Count];
		for (int i = 0; i < rbData.Count; i++)
		{
			Rigidbody rigidbody = rbData[i].rigidBody;
			rbStates[i].position = rigidbody.position;
			rbStates[i].rotation = rigidbody.rotation;
			rbStates[i].velocity = rigidbody.velocity;
			rbStates[i].angularVelocity = rigidbody.angularVelocity;
		}
		timeStamp = Simulation.NetworkTime.FloatTime;
	}
}
