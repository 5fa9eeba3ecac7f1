/*
 * Destroys its game object once an optional lifetime runs out. It also holds helpers that find a
 * rigidbody's position or rotation at a given time by interpolating between the motion history
 * frames on either side of that time.
 */
using System;
using System.Collections.Generic;
using Svelto.IoC;
using UnityEngine;

public sealed class DrawLag : MonoBehaviour
{
	private void Update()
	{
		// A lifeTime of zero or less, such as the default -1, never counts down, so the object is
		// not destroyed by this step.
		if (this.lifeTime > 0f)
		{
			this.lifeTime -= Time.deltaTime;
			if (this.lifeTime < 0f)
			{
				UnityEngine.Object.Destroy(base.gameObject);
				// Setting the maximum keeps lifeTime positive, so the destroy step is not reached
				// again.
				this.lifeTime = float.MaxValue;
			}
		}
	}

	public void Initialise()
	{
		System.Collections.ObjectModel.ReadOnlyCollection<int> playerIds = this.clientPool.GetPlayerIds();
		foreach (int playerId in playerIds)
		{
			int creator = this.creator;
		}
	}

	/// <summary>
	/// Scans every frame for the latest timestamp at or before time and the earliest one after it,
	/// then lerps the rbId state's position between them. With frames at 1.0 and 2.0 and a time of
	/// 1.25, t is 0.25. If only one side is found, that frame's position is returned; if neither is
	/// found, Vector3.zero is returned.
	/// </summary>
	private Vector3 GetPositionAtTime(PlayerHistoryBuffer<PlayerMachineMotionHistoryFrame> motionHistory, int rbId, float time)
	{
		float num = float.MinValue;
		float num2 = float.MaxValue;
		PlayerMachineMotionHistoryFrame playerMachineMotionHistoryFrame = null;
		PlayerMachineMotionHistoryFrame playerMachineMotionHistoryFrame2 = null;
		int stateCount = motionHistory.GetStateCount();
		for (int i = 0; i < stateCount; i++)
		{
			PlayerMachineMotionHistoryFrame state = motionHistory.GetState(i);
			if (state.timeStamp > time && state.timeStamp < num2)
			{
				playerMachineMotionHistoryFrame2 = state;
				num2 = state.timeStamp;
			}
			// A frame whose timestamp equals time counts as the earlier side, which gives a t of
			// 0.
			if (state.timeStamp <= time && state.timeStamp > num)
			{
				playerMachineMotionHistoryFrame = state;
				num = state.timeStamp;
			}
		}
		// t is computed before the null checks; when a side is missing it involves a sentinel
		// value, and it is used only when both frames exist.
		float t = (time - num) / (num2 - num);
		if (playerMachineMotionHistoryFrame == null && playerMachineMotionHistoryFrame2 != null)
		{
			return playerMachineMotionHistoryFrame2.rbStates[rbId].position;
		}
		if (playerMachineMotionHistoryFrame != null && playerMachineMotionHistoryFrame2 == null)
		{
			return playerMachineMotionHistoryFrame.rbStates[rbId].position;
		}
		if (playerMachineMotionHistoryFrame2 == null && playerMachineMotionHistoryFrame == null)
		{
			return Vector3.zero;
		}
		return Vector3.Lerp(playerMachineMotionHistoryFrame.rbStates[rbId].position, playerMachineMotionHistoryFrame2.rbStates[rbId].position, t);
	}

	/// <summary>
	/// Works like GetPositionAtTime, but slerps rotations and returns Quaternion.identity when no
	/// frame is found.
	/// </summary>
	private Quaternion GetRotationAtTime(PlayerHistoryBuffer<PlayerMachineMotionHistoryFrame> motionHistory, int rbId, float time)
	{
		float num = float.MinValue;
		float num2 = float.MaxValue;
		PlayerMachineMotionHistoryFrame playerMachineMotionHistoryFrame = null;
		PlayerMachineMotionHistoryFrame playerMachineMotionHistoryFrame2 = null;
		int stateCount = motionHistory.GetStateCount();
		for (int i = 0; i < stateCount; i++)
		{
			PlayerMachineMotionHistoryFrame state = motionHistory.GetState(i);
			if (state.timeStamp > time && state.timeStamp < num2)
			{
				playerMachineMotionHistoryFrame2 = state;
				num2 = state.timeStamp;
			}
			if (state.timeStamp <= time && state.timeStamp > num)
			{
				playerMachineMotionHistoryFrame = state;
				num = state.timeStamp;
			}
		}
		float t = (time - num) / (num2 - num);
		if (playerMachineMotionHistoryFrame == null && playerMachineMotionHistoryFrame2 != null)
		{
			return playerMachineMotionHistoryFrame2.rbStates[rbId].rotation;
		}
		if (playerMachineMotionHistoryFrame != null && playerMachineMotionHistoryFrame2 == null)
		{
			return playerMachineMotionHistoryFrame.rbStates[rbId].rotation;
		}
		if (playerMachineMotionHistoryFrame2 == null && playerMachineMotionHistoryFrame == null)
		{
			return Quaternion.identity;
		}
		return Quaternion.Slerp(playerMachineMotionHistoryFrame.rbStates[rbId].rotation, playerMachineMotionHistoryFrame2.rbStates[rbId].rotation, t);
	}

	[Inject]
	internal RigidbodyDataContainer rigidbodyDataContainer { private get; set; }

	[Inject]
	internal NetworkClientPool clientPool { private get; set; }

	[Inject]
	internal INetworkEventManagerServer networkEventManager { private get; set; }

	public int creator = -1;

	public float rayLength = 1f;

	public float lifeTime = -1f;

	public Color color = Color.white;

	public float timeStamp;

	public Ray ray;

	private sealed class MachineTransforms
	{
		public List<Matrix4x4> cubeMatrices = new List<Matrix4x4>();
	}
}
