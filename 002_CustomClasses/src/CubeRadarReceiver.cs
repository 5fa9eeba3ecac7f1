/*
 * Drives a radar receiver cube. On the local player's own machine it registers with
 * CubeReceiverManager and periodically checks whether any friendly radar lies within its range. It
 * spins its inner sphere at full speed while receiving and at half speed otherwise, and plays a
 * start sound when reception begins. On any other machine, or in the damage simulator, Start swaps
 * the component for a TransformRotor that only spins the sphere near the camera, then destroys
 * itself. LevelUp scales the range that both this class and the manager read through GetRange.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Framework.Tick;
using Simulation;
using Svelto.IoC;
using UnityEngine;

public sealed class CubeRadarReceiver : MonoBehaviour, IOverclockable, ITickable, ISkipCubeCombining
{
	[Inject(true)]
	internal MachineRootContainer machineRootContainer { private get; set; }

	[Inject(true)]
	internal PlayerTeamsContainer playerTeamsContainer { private get; set; }

	[Inject(true)]
	internal CubeReceiverManager manager { private get; set; }

	[Inject(true)]
	internal CustomClasses.Simulation.RobotSwitching.MachineSwitchDispatcher switchDispatcher { private get; set; }

	[Inject(true)]
	internal CameraHelper cameraHelper { private get; set; }

	private void Start()
	{
		// The static _startFrame gives each new receiver a starting counter one higher than the
		// last, so their scans fall on different ticks.
		this._lastTargetCheck = _startFrame;
		_startFrame++;
		this._range = this.range;
		GameObject machineBoard = GameUtility.GetMachineBoard(transform);
		this._ownerId = machineRootContainer.GetPlayerFromRoot(TargetType.Player, machineBoard);
		this._onMachineId = machineRootContainer.GetMachineIdFromRoot(TargetType.Player, machineBoard);
		this._rotationVector = new Vector3(0f, -this.rotatingSpeed, 0f);
		this._initialized = true;
		
		if (playerTeamsContainer.IsMe(_ownerId, TargetType.Player) && WorldSwitching.GetGameState() != GameState.DamageSimulator)
		{
			this.OnEnable();
			switchDispatcher.onLocalSwitchMachine += LocalMachineSwitched;
		}
		else
		{
			// Clearing _initialized makes OnEnable, OnDisable and OnDestroy skip their work for
			// this component, which is destroyed below.
			this._initialized = false;
			CustomClasses.TransformRotor rotor = this.innerSphere.gameObject.AddComponent<CustomClasses.TransformRotor>();
			rotor.rotatedObject = this.innerSphere;
			rotor.rotationVector = _rotationVector * NPC_ROTATION_SPEED;
			rotor.SetCondition(IsNpcRotorInRange);
			UnityEngine.Object.Destroy(this);
		}
	}
	
	private bool IsNpcRotorInRange()
	{
		// Because of the post-increment, the camera check runs when the ticker reads 129, so once
		// every 130 calls; other calls return the cached result, which starts true, so the sphere
		// spins until the first check.
		if (_checkTicker++ > 128)
		{
			rotorInRange = cameraHelper.InRangeToMachine(TargetType.Player, _ownerId, 60f, true);
			_checkTicker = 0;
		}
		return rotorInRange;
	}

	private void LocalMachineSwitched(int playerId, int machineId)
	{
		if (LobbyClientUnity.radarSystemEnabled && this._isReceiving && this._onMachineId == machineId)
		{
			TaskRunner.Instance.Run(PlaySoundDelayed(1.333f));
		}
	}

	public void LevelUp(OverclockerLevelData levelData)
	{
		// Scales the base range, not the current one, so repeated level-ups don't compound.
		this._range = levelData.receiverRange * this.range;
	}

	public void Tick(float deltaSec)
	{
		if (deltaSec <= 0)
		{
			return;
		}

		SetIsReceiving();
		Rotate(deltaSec);

	}

	public float GetRange()
	{
		return this._range;
	}

	private void SetIsReceiving()
	{
		// After a reset the counter passes 32 on the 34th tick, when a scan runs. While a friendly
		// radar is in range the counter is not reset, so the scan repeats every tick until none is
		// found. Distance is full 3D and compared squared to avoid a square root.
		if (this._lastTargetCheck > CHECK_FOR_NEW_TARGET_EVERY_X_FRAMES)
		{
			List<CubeEnemyRadar> friendRadars = this.manager.GetFriendRadars();
			for (int i = 0; i < friendRadars.Count; i++)
			{
				float num = (transform.position - friendRadars[i].vertTrans.position).sqrMagnitude;
				if (num < this._range * this._range)
				{
					this.Enable(true);
					return;
				}
			}
			this._lastTargetCheck = 0;
			this.Enable(false);
			return;
		}
		this._lastTargetCheck += 1;
	}

	private void Enable(bool isReceiving)
	{
		// The sound plays only on a change from not receiving to receiving.
		if (!(this._isReceiving == isReceiving) && isReceiving)
		{
			this.PlaySound();
		}
		this._isReceiving = isReceiving;
	}

	private void PlaySound()
	{
		if (LobbyClientUnity.radarSystemEnabled)
			Fabric.EventManager.Instance.PostEvent("Radar_Transmitter_Start",  Fabric.EventAction.PlaySound, null, this.gameObject);
	}

	private IEnumerator PlaySoundDelayed(float delay)
	{
		yield return WaitCache.GetWait(delay);
		
		if (this._isReceiving)
			this.PlaySound();

		yield break;
	}

	private void Rotate(float deltaSec)
	{
		if (this._isReceiving)
		{
			this.innerSphere.Rotate(_rotationVector * deltaSec, Space.Self);
			return;
		}
		else
		{
			// Idle spin is half speed, e.g. 90 degrees per second with the default rotatingSpeed
			// of 180.
			this.innerSphere.Rotate(_rotationVector * IDLE_ROTATION_SPEED * deltaSec, Space.Self);
		}
	}

	private void OnEnable()
	{
		if (this._initialized)
		{
			// Only the local player's receivers outside the damage simulator register for ticks
			// and with the manager.
			if (playerTeamsContainer.IsMe(_ownerId, TargetType.Player) && WorldSwitching.GetGameState() != GameState.DamageSimulator)
			{
				this.manager.AddReceiver(this);
				TickBehaviour.Instance.Add(this);
			}
		}
	}

	private void OnDisable()
	{
		if (_initialized)
		{
			if (playerTeamsContainer.IsMe(_ownerId, TargetType.Player) && WorldSwitching.GetGameState() != GameState.DamageSimulator)
			{
				this.manager.RemoveReceiver(this);
				TickBehaviour.Instance.Remove(this);
			}
		}
	}
	
	private void OnDestroy()
	{
		// Only the local path in Start leaves _initialized true, and only that path subscribed to
		// the switch event.
		if (this._initialized)
		{
			switchDispatcher.onLocalSwitchMachine -= this.LocalMachineSwitched;
		}
	}

	private const int CHECK_FOR_NEW_TARGET_EVERY_X_FRAMES = 32;

	private const float IDLE_ROTATION_SPEED = 0.5f;

	private const float NPC_ROTATION_SPEED = 0.5f;

	public float range;

	public float rotatingSpeed = 180f;

	public Transform innerSphere;

	private bool _initialized;

	private static int _startFrame;

	private int _lastTargetCheck;

	private float _range;

	private int _ownerId;

	private int _onMachineId;

	private bool _isReceiving;

	private Vector3 _rotationVector;

	private byte _checkTicker = 0;

	private bool rotorInRange = true;
}
