/*
 * Decides which friendly radars the local player's receivers pick up, and turns that into minimap
 * visibility for the players those radars see. Receivers register through AddReceiver and
 * RemoveReceiver, and the one with the largest range becomes the current receiver. After the local
 * robot is first built, the class subscribes to EnemyRadarMediator and starts a coroutine that
 * compares each teammate's radar against the current receiver's range every 30 frames.
 * MinimapPresenter.UpdatePlayer gets +1 or -1 whenever a radar starts or stops being received, or
 * a received radar gains or loses a player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Svelto.Context;
using Svelto.IoC;
using Svelto.Tasks;
using UnityEngine;

internal sealed class CubeReceiverManager : IWaitForFrameworkDestruction, IInitialize
{
	[Inject(true)]
	internal PlayerTeamsContainer playerTeamsContainer { private get; set; }

	[Inject(true)]
	internal EnemyRadarMediator radarMediator { private get; set; }

	[Inject(true)]
	internal PlayerMachineBuiltListener machineListener { private get; set; }

	[Inject(true)]
	internal MinimapPresenter minimapPresenter { private get; set; }

	public void OnDependenciesInjected()
	{
		machineListener.OnPlayerRobotBuilt += this.HandleOnPlayerRobotBuilt;
	}

	/// <summary>
	/// Enter and exit only matter for radars already being received, and the local player is never
	/// reported.
	/// </summary>
	private void HandleOnRangeExit(int playerId, CubeEnemyRadar radar)
	{
		if (!playerTeamsContainer.IsMe(playerId, TargetType.Player) && this._radarsInRange.Contains(radar))
		{
			minimapPresenter.UpdatePlayer(playerId, -1);
		}
	}

	private void HandleOnRangeEnter(int playerId, CubeEnemyRadar radar)
	{
		if (!playerTeamsContainer.IsMe(playerId, TargetType.Player) && this._radarsInRange.Contains(radar))
		{
			minimapPresenter.UpdatePlayer(playerId, 1);
		}
	}

	private void HandleOnPlayerRobotBuilt(GameObject obj, MachineInfo machineInfo, bool primaryMachine)
	{
		// One-shot: the handler removes itself, so radar subscriptions and the coroutine start
		// only once.
		machineListener.OnPlayerRobotBuilt -= this.HandleOnPlayerRobotBuilt;
		radarMediator.OnEnemyRadarCreated += OnEnemyRadarCreated;
		radarMediator.OnEnemyRadarDestroyed += OnEnemyRadarDestroyed;
		radarMediator.OnRangeEnter += HandleOnRangeEnter;
		radarMediator.OnRangeExit += HandleOnRangeExit;
		this._task = TaskRunner.Instance.CreateTask(this.UpdateVisibility());
		_task.Start();
	}

	private IEnumerator UpdateVisibility()
	{
		int i = 0;
		while (true)
		{
			// i wraps at 30 and the scan runs on 0, so once per 30 frames. Height is flattened
			// out: a radar 10 above and 30 across with range 40 gives 30² = 900 < 1600, so it is
			// in range.
			i %= UPDATE_INTERVAL;
			if (i == 0 && this._currentRadarReceiver != null)
			{
				foreach (CubeEnemyRadar radar in this._friendRadars)
				{
					Vector3 vector = radar.vertTrans.position;
					Vector3 position = this._currentRadarReceiver.transform.position;
					vector.y = position.y;
					float num = (this._currentRadarReceiver.transform.position - vector).sqrMagnitude;
					float range = this._currentRadarReceiver.GetRange();
					bool isInRange = num < range * range;
					this.UpdateRadarInRange(isInRange, radar);
				}
			}
			int num2 = i;
			i = num2 + 1;
			yield return null;
		}
	}

	public void AddReceiver(CubeRadarReceiver radarReceiver)
	{
		this._playerRadarReceivers.Add(radarReceiver);
		// Strictly greater, so on a tie the earlier receiver stays current.
		if (this._currentRadarReceiver == null || radarReceiver.GetRange() > this._currentRadarReceiver.GetRange())
		{
			this._currentRadarReceiver = radarReceiver;
		}
	}

	public void RemoveReceiver(CubeRadarReceiver radarReceiver)
	{
		this._playerRadarReceivers.Remove(radarReceiver);
		// Removing the current receiver withdraws all its minimap contributions before the next is
		// chosen; with no receivers left it stays null and the coroutine skips its scans.
		if (radarReceiver == this._currentRadarReceiver)
		{
			this._currentRadarReceiver = null;
			foreach (CubeEnemyRadar radar in this._radarsInRange)
			{
				this.EnableRadar(radar, false);
			}
			this._radarsInRange.Clear();
			this.FindMaxReceiverRange();
		}
	}

	public void OnFrameworkDestroyed()
	{
		radarMediator.OnEnemyRadarCreated -= OnEnemyRadarCreated;
		radarMediator.OnEnemyRadarDestroyed -= OnEnemyRadarDestroyed;
		radarMediator.OnRangeEnter -= this.HandleOnRangeEnter;
		radarMediator.OnRangeExit -= this.HandleOnRangeExit;
		machineListener.OnPlayerRobotBuilt -= this.HandleOnPlayerRobotBuilt;
		if (_task != null)
		{
			_task.Stop();
		}
		this._task = null;
	}

	private void OnEnemyRadarCreated(int playerId, CubeEnemyRadar enemyRadar)
	{
		// Only teammates other than the local player are tracked; this list is also what
		// CubeRadarReceiver scans.
		if (!playerTeamsContainer.IsMe(playerId, TargetType.Player) && playerTeamsContainer.IsOnMyTeam(TargetType.Player, playerId))
		{
			this._friendRadars.Add(enemyRadar);
		}
	}

	private void OnEnemyRadarDestroyed(int playerId, bool isOnMyTeam, CubeEnemyRadar enemyRadar)
	{
		if (!playerTeamsContainer.IsMe(playerId, TargetType.Player) && isOnMyTeam)
		{
			this._friendRadars.Remove(enemyRadar);
			this._radarsInRange.Remove(enemyRadar);
		}
	}

	private void FindMaxReceiverRange()
	{
		// Starts at 0 with a strict comparison, so a receiver with range 0 is never chosen.
		float num = 0f;
		for (int i = 0; i < this._playerRadarReceivers.Count; i++)
		{
			float range = this._playerRadarReceivers[i].GetRange();
			if (range > num)
			{
				num = range;
				this._currentRadarReceiver = this._playerRadarReceivers[i];
			}
		}
	}

	private void UpdateRadarInRange(bool isInRange, CubeEnemyRadar radar)
	{
		// EnableRadar is called only on a change of state, so each received radar adds +1 per seen
		// player once and takes it back once.
		if (isInRange && !this._radarsInRange.Contains(radar))
		{
			this.EnableRadar(radar, true);
			this._radarsInRange.Add(radar);
			return;
		}
		if (!isInRange && this._radarsInRange.Contains(radar))
		{
			this.EnableRadar(radar, false);
			this._radarsInRange.Remove(radar);
		}
	}

	private void EnableRadar(CubeEnemyRadar radar, bool enabled)
	{
		HashSet<int> playersInRangeList = radar.GetPlayersInRangeList();
		foreach (int playerId in playersInRangeList)
		{
			minimapPresenter.UpdatePlayer(playerId, enabled ? 1 : -1);
		}
	}

	public List<CubeEnemyRadar> GetFriendRadars()
	{
		// Returns the live list, not a copy.
		return this._friendRadars;
	}

	private const int UPDATE_INTERVAL = 30;

	private List<CubeRadarReceiver> _playerRadarReceivers = new List<CubeRadarReceiver>();

	private CubeRadarReceiver _currentRadarReceiver;

	private HashSet<CubeEnemyRadar> _radarsInRange = new HashSet<CubeEnemyRadar>();

	private List<CubeEnemyRadar> _friendRadars = new List<CubeEnemyRadar>();

	private TaskRoutine _task;
}
