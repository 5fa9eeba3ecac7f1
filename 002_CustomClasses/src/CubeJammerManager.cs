/*
 * Tracks radar jammers per player and drives a repeating visible/invisible cycle for each such
 * player's minimap marker. Callers add and remove jammers, and only enemies and the local player
 * are counted. The enemy radar mediator reports radars entering and leaving range, and their power
 * counters the jammer power. Each change recomputes the lengths of the invisible and visible
 * phases. A per-frame task, started once the local player's robot is built, switches each player
 * between phases and tells the minimap presenter.
 */
using System.Collections;
using System.Collections.Generic;
using Svelto.Context;
using Svelto.IoC;
using Svelto.Tasks;
using UnityEngine;

internal sealed class CubeJammerManager : IWaitForFrameworkDestruction, IInitialize
{
    const float MAX_JAMMING_POWER = 54f;
    const float INIT_POS_VAL = 0.85f;
    const float INIT_NEG_VAL = 0.3f;
    const float DELTA_T = 0.15f;
    const float MAX_FREQUENCY = 3.5f + 17f;
    const float MIN_FREQUENCY = 3.5f;
    const float DELTA_FREQUENCY = 17f;

    /// <summary>
    /// One entry per player with at least one registered jammer; the entry is removed when that
    /// count drops to zero.
    /// </summary>
    Dictionary<int, JammerState> _registeredJammerStates = new Dictionary<int, JammerState>();
    TaskRoutine _task;	

    [Inject(true)]
    internal PlayerTeamsContainer playerTeamsContainer { private get; set; }

    [Inject(true)]
    internal PlayerMachineBuiltListener machineBuiltListener { private get; set; }

    [Inject(true)]
    internal MinimapPresenter minimapPresenter { private get; set; }

    [Inject(true)]
    internal EnemyRadarMediator radarMediator { private get; set; }

    public void OnDependenciesInjected()
    {
        machineBuiltListener.OnPlayerRobotBuilt += HandleOnPlayerRobotBuilt;
        radarMediator.OnRangeEnter += HandleOnRangeEnter;
        radarMediator.OnRangeExit += HandleOnRangeExit;
    }

    private void HandleOnRangeEnter(int playerId, CubeEnemyRadar enemyRadar)
    {
        JammerState theState;
        // Radars are only tracked for players that already have a jammer state.
        if(_registeredJammerStates.TryGetValue(playerId, out theState))
        {
            theState.enemyRadars.Add(enemyRadar);
            theState.totalEnemyPower += enemyRadar.GetPower();
            UpdateJammerState(theState);
        }
    }

    private void HandleOnRangeExit(int playerId, CubeEnemyRadar enemyRadar)
    {
        JammerState theState;
        // Power is subtracted only if this radar was recorded on entry, so an exit without a
        // matching enter leaves the total unchanged.
        if (_registeredJammerStates.TryGetValue(playerId, out theState) && theState.enemyRadars.Remove(enemyRadar))
        {
            theState.totalEnemyPower -= enemyRadar.GetPower();
            UpdateJammerState(theState);

        }
    }

    private void HandleOnPlayerRobotBuilt(GameObject obj, MachineInfo machineInfo, bool primaryMachine)
    {
        // Unsubscribing first means the timer task is created and started only once, on the first
        // robot built.
        machineBuiltListener.OnPlayerRobotBuilt -= HandleOnPlayerRobotBuilt;
        _task = TaskRunner.Instance.CreateTask(UpdateTimers());
        _task.Start();
    }	

    public void AddJammer(int playerId, CubeRadarJammer radarJammer)
    {
        // Only enemies and the local player are registered; teammates' jammers are ignored.
        if(!playerTeamsContainer.IsOnMyTeam(TargetType.Player, playerId) || playerTeamsContainer.IsMe(playerId, TargetType.Player))
        {
            JammerState state;        
            if(!_registeredJammerStates.TryGetValue(playerId, out state))
            {
                state = new JammerState();
                state.ownerId = playerId;
                _registeredJammerStates[playerId] = state;

            }

            state.count++;
            state.totalPower += radarJammer.GetPower();
            state.rawSpottingReduction += radarJammer.GetSpottingReduction();
            state.OnStateUpdated();
            UpdateJammerState(state);
        }
    }

    private void UpdateJammerState(JammerState state)
    {
        // Jamming power is capped at 54 and enemy power at 108, so the difference lies between
        // -108 and 54, which keeps p1 between 0 and 1. Example: 27 jamming power against no radar
        // gives difference 27, mf = 27/54*17+3.5 = 12, x1 = 0.075, p1 = 0.925, so 11.1 s invisible
        // and 0.9 s visible. With no jamming power against 54 enemy power, mf = 20.5, x1 = -0.15,
        // p1 = 0.15, giving about 3.1 s invisible and 17.4 s visible.
        float jammingPower = Mathf.Min(MAX_JAMMING_POWER, state.totalPower);        
        float enemyPower = Mathf.Min(108, state.totalEnemyPower);
        float powerDifference = jammingPower - enemyPower;
        float mf = Mathf.Abs(powerDifference) / MAX_JAMMING_POWER * DELTA_FREQUENCY + MIN_FREQUENCY;
        float x1 = (powerDifference) * DELTA_T / MAX_JAMMING_POWER;
        float p1 = x1 >= 0f ? INIT_POS_VAL + x1 : INIT_NEG_VAL + x1;
        state.invisibleTime = mf * p1;
        state.visibleTime = mf * (1 - p1);
    }

    public void RemoveJammer(int playerId, bool isOnMyTeam, CubeRadarJammer radarJammer)
    {
        // Team membership comes from the caller here rather than from the teams container, but the
        // rule is the same as in AddJammer.
        if(!isOnMyTeam || playerTeamsContainer.IsMe(playerId, TargetType.Player))
        {
            JammerState state; 
            if(_registeredJammerStates.TryGetValue(playerId, out state))
            {    
                state.count--;
                state.totalPower -= radarJammer.GetPower();
                state.rawSpottingReduction -= radarJammer.GetSpottingReduction();
                state.OnStateUpdated();

                // At zero the marker is set back to inactive, so the player does not stay hidden
                // after the last jammer goes.
                if (state.count == 0)
                {
                    _registeredJammerStates.Remove(playerId);
                    minimapPresenter.SetJammerActive(playerId, false);
                }
                else
                {
                    UpdateJammerState(state);
                }
            }
        }
    }

    private void UpdateSingleTimer(JammerState state)
    {
        // The timer counts up within the current phase and restarts at zero whenever the phase
        // flips; a new state begins in the visible phase.
        state.currentTimer += Time.deltaTime;

        if (state.isInvisible && state.currentTimer > state.invisibleTime)
        {
            state.isInvisible = false;
            minimapPresenter.SetJammerActive(state.ownerId, false);
            state.currentTimer = 0f;
        }
        else if (!state.isInvisible && state.currentTimer > state.visibleTime)
        {
            state.isInvisible = true;
            minimapPresenter.SetJammerActive(state.ownerId, true);
            state.currentTimer = 0f;
        }
    }

    internal void UpdateJammerPower(int playerId, float deltaPower)
	{
		if(!playerTeamsContainer.IsOnMyTeam(TargetType.Player, playerId) || playerTeamsContainer.IsMe(playerId, TargetType.Player))
		{
			JammerState state;        
			if(_registeredJammerStates.TryGetValue(playerId, out state))
			{
                // Only totalPower changes here; the phase lengths keep their values until
                // UpdateJammerState next runs for this player.
                state.totalPower += deltaPower;
			}
        }
	}

    private IEnumerable UpdateTimers()
    {
        for (;;)
        {
            foreach (KeyValuePair<int, JammerState> state in _registeredJammerStates)
            {
                UpdateSingleTimer(state.Value);
            }
            // Yields once per frame, so every registered state advances each frame until
            // OnFrameworkDestroyed stops the task.
            yield return null;
        }
    }

    internal bool IsInvisible(int key)
    {
        JammerState theState;
        return _registeredJammerStates.TryGetValue(key, out theState) && theState.isInvisible;
    }

    internal float GetSpottingReduction(int key)
    {
        JammerState theState;
        return _registeredJammerStates.TryGetValue(key, out theState) ? theState.totalSpottingReduction : 0;
    }

    public void OnFrameworkDestroyed()
    {
        if(_task != null)
            _task.Stop();
        machineBuiltListener.OnPlayerRobotBuilt -= HandleOnPlayerRobotBuilt;
        radarMediator.OnRangeEnter -= HandleOnRangeEnter;
        radarMediator.OnRangeExit -= HandleOnRangeExit;
    }

    private class JammerState
    {
        public int ownerId;
        public int count;
        public float invisibleTime;
        public float visibleTime;
        public bool isInvisible = false;
        public float currentTimer;
		
        public float totalPower;
        public float totalEnemyPower;
        public HashSet<CubeEnemyRadar> enemyRadars = new HashSet<CubeEnemyRadar>();
        public float rawSpottingReduction;
        public float totalSpottingReduction;

        public void OnStateUpdated()
        {
			// Clamped to 0..7.5 on every add or remove, while rawSpottingReduction keeps the
			// unclamped sum so that removals subtract the right amount.
			totalSpottingReduction = Mathf.Clamp(rawSpottingReduction, 0f, 7.5f);
        }
    }
}
