using System;
using System.Collections.Generic;
using CustomClasses.ReplaySystem;
using CustomClasses.ReplaySystem.Events;
using Framework.ES;
using Framework.Tick;
using NetworkEvents;
using Simulation;
using Svelto.IoC;
using UnityEngine;

/// <summary>
/// Puts the local robot back on its wheels when it has lain upside down and nearly still for a
/// while: the robot's parts that fight the motion are paused, the body is turned upright over a
/// short time, then released. Other players are told so they show the effect.
/// </summary>
internal sealed class AlignmentRectifierEngine : IEngine, ITickable, IPhysicallyTickable, IComponent
{
	const float UPSIDE_DOWN_TIME = 2f;
	const float MAX_STILL_SPEED = 1f;
	const float RECTIFY_TIME = 1f;
	const float RAISE_HEIGHT = 1.5f;

	readonly List<IAlignmentRectifierPausable> _pausables = new List<IAlignmentRectifierPausable>();
	float _upsideDownTime;
	bool _rectifying;
	bool _disabled;
	float _rectifyTime;
	Quaternion _startRotation;
	Quaternion _targetRotation;
	Vector3 _startPosition;

	[Inject(true)]
	internal PlayerTeamsContainer teamsContainer { private get; set; }

	[Inject(true)]
	internal RigidbodyDataContainer rigidbodyContainer { private get; set; }

	[Inject(true)]
	internal LivePlayersContainer livePlayersContainer { private get; set; }

	[Inject(true)]
	internal INetworkEventManagerClient networkEventManager { private get; set; }

	[Inject(true)]
	internal IReplayRecorder replayRecorder { private get; set; }

	public Type[] AcceptedComponents()
	{
		return new Type[] { typeof(IAlignmentRectifierPausable) };
	}

	public void Add(IComponent component)
	{
		IAlignmentRectifierPausable pausable = component as IAlignmentRectifierPausable;
		if (pausable != null && !_pausables.Contains(pausable))
			_pausables.Add(pausable);
	}

	public void Remove(IComponent component)
	{
		_pausables.Remove(component as IAlignmentRectifierPausable);
	}

	/// <summary>
	/// The robot is about to be destroyed: a rectification under way ends, and no new one starts.
	/// </summary>
	public void SelfDestruct()
	{
		_disabled = true;
		if (_rectifying)
			EndRectifying();
	}

	public void Tick(float deltaSec)
	{
		if (_disabled || _rectifying)
			return;

		Rigidbody rigidbody = LocalRigidbody();
		if (rigidbody == null)
		{
			_upsideDownTime = 0f;
			return;
		}

		bool upsideDown = Vector3.Dot(rigidbody.rotation * Vector3.up, Vector3.up) < 0f;
		bool still = rigidbody.velocity.magnitude < MAX_STILL_SPEED;
		_upsideDownTime = upsideDown && still ? _upsideDownTime + deltaSec : 0f;

		if (_upsideDownTime >= UPSIDE_DOWN_TIME)
			StartRectifying(rigidbody);
	}

	public void PhysicsTick(float deltaSec)
	{
		if (!_rectifying)
			return;

		Rigidbody rigidbody = LocalRigidbody();
		if (rigidbody == null)
		{
			EndRectifying();
			return;
		}

		_rectifyTime += deltaSec;
		float t = Mathf.Clamp01(_rectifyTime / RECTIFY_TIME);
		rigidbody.MoveRotation(Quaternion.Slerp(_startRotation, _targetRotation, t));
		rigidbody.MovePosition(_startPosition + Vector3.up * (RAISE_HEIGHT * Mathf.Sin(t * Mathf.PI * 0.5f)));

		if (t >= 1f)
			EndRectifying();
	}

	Rigidbody LocalRigidbody()
	{
		if (!teamsContainer.OwnIdIsRegistered())
			return null;

		int localPlayerId = teamsContainer.localPlayerId;
		if (livePlayersContainer.IsPlayerDead(TargetType.Player, localPlayerId))
			return null;

		return rigidbodyContainer.GetRigidBodyData(TargetType.Player, localPlayerId);
	}

	void StartRectifying(Rigidbody rigidbody)
	{
		_rectifying = true;
		_rectifyTime = 0f;
		_upsideDownTime = 0f;
		_startRotation = rigidbody.rotation;
		_startPosition = rigidbody.position;

		Vector3 forward = rigidbody.rotation * Vector3.forward;
		forward.y = 0f;
		_targetRotation = forward.sqrMagnitude > 0f ? Quaternion.LookRotation(forward, Vector3.up) : Quaternion.identity;

		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		rigidbody.isKinematic = true;

		for (int i = 0; i < _pausables.Count; i++)
			_pausables[i].AlignmentRectifierStarted();

		networkEventManager.SendEventToServer(NetworkEvent.AlignmentRectifierStarted, new PlayerIdDependency(teamsContainer.localPlayerId));
		if (replayRecorder.IsRecording)
			replayRecorder.RecordEvent(new LocalAlignmentRectifierEvent());
	}

	void EndRectifying()
	{
		_rectifying = false;

		Rigidbody rigidbody = LocalRigidbody();
		if (rigidbody != null)
			rigidbody.isKinematic = false;

		for (int i = 0; i < _pausables.Count; i++)
			_pausables[i].AlignmentRectifierEnded();
	}
}
