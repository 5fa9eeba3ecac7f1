/*
 * Applies overclock level changes to in-game objects. It gathers IOverclockable behaviours when
 * machines spawn: per machine slot for the local player, and per player id for remote players.
 * Objects registered through AddComponent form a common local list. When the level observer
 * reports a change, a pooled effect and sound play at the player's seat if the player is alive and
 * near the camera. The new data is then passed to the matching objects. The latest local data is
 * kept so it can be applied again, after a short wait, when the local player switches machine.
 */
using UnityEngine;
using System.Collections;
using Svelto.Context;
using Svelto.IoC;
using System.Collections.Generic;
using System;
using Fabric;

namespace Simulation
{
    internal sealed class OverclockerEffectsManager :
        IWaitForFrameworkDestruction,
        Svelto.IoC.IInitialize
    {
        /// <summary>
        /// Objects levelled up for the local player whatever machine is active; filled by
        /// AddComponent.
        /// </summary>
        private List<IOverclockable> _overclockableObjectsCommon = new List<IOverclockable>();
        /// <summary>
        /// One list per remote player, filled at spawn and by AddComponentForRemote and emptied at
        /// spawn-out.
        /// </summary>
        private Dictionary<int, List<IOverclockable>> _remoteOverclockable = new Dictionary<int, List<IOverclockable>>();
        /// <summary>
        /// For the local player only: one list per machine slot, null until the first local spawn.
        /// </summary>
        private List<IOverclockable>[] _overclockableObjectsPerMachine;

        private OverclockLevelUpEffectData _overclockLevelUpEffectData;
        private ComponentCache _componentCache = new ComponentCache(ComponentCacheType.GetComponent);

        private const float MAX_EFFECT_DIST = 190f;

        /// <summary>
        /// The machine that the last delayed update was started for; it starts at -1 so the first
        /// switch always qualifies.
        /// </summary>
        private int lastLocalActiveMachine = -1;
        /// <summary>
        /// The data most recently applied to the local player. It stays null until the first local
        /// level change, which means machine switches before then start no update.
        /// </summary>
        private OverclockerLevelData _latestLocalData;
        
        [Inject(optional: true)] internal MachineSpawnDispatcher spawnDispatcher { private get; set; }
        [Inject(optional: true)] internal PlayerTeamsContainer playerTeamsContainer { private get; set; }
        [Inject(optional: true)] internal LivePlayersContainer livePlayersContainer { private get; set; }
        [Inject(optional: true)] internal OverclockerLevelObserver overClockerLevelObserver { private get; set; }
        [Inject(optional: true)] internal GameObjectPool gameobjectPool { private get; set; }
        [Inject(optional: true)] internal DrivingSeatsContainer drivingSeatsContainer { private get; set; }
        [Inject(optional: true)] internal CustomClasses.Simulation.MachinesContainer machineContainer { private get; set; }
        [Inject(optional: true)] internal CustomClasses.Simulation.RobotSwitching.MachineSwitchDispatcher switchDispatcher { private get; set; }
        [Inject(optional: true)] internal CameraHelper cameraHelper { private get; set; }

        /// <summary>
        /// Wires up the spawn, level and switch events; OnFrameworkDestroyed removes the same
        /// handlers.
        /// </summary>
        public void OnDependenciesInjected()
        {
            spawnDispatcher.onSpawnedIn += OnSpawnedIn;
            spawnDispatcher.onSpawnedOut += OnSpawnedOut;
            overClockerLevelObserver.OnLevelChanged += HandleOnOverclockerLevelUp;
            switchDispatcher.onLocalSwitchMachine += OnLocalMachineSwitched;
        }

        public void OnFrameworkDestroyed()
        {
            spawnDispatcher.onSpawnedIn -= OnSpawnedIn;
            spawnDispatcher.onSpawnedOut -= OnSpawnedOut;
            overClockerLevelObserver.OnLevelChanged -= HandleOnOverclockerLevelUp;
            switchDispatcher.onLocalSwitchMachine -= OnLocalMachineSwitched;
        }

        /// <summary>
        /// Starts a delayed update only once level data exists and only when the machine differs
        /// from the one last handled.
        /// </summary>
        private void OnLocalMachineSwitched(int playerId, int machine)
        {
            if (lastLocalActiveMachine != machine
                && _latestLocalData != null)
            {
                TaskRunner.Instance.Run(UpdateOverclockStateDelayed(playerId, machine));
                lastLocalActiveMachine = machine;
            }
        }

        /// <summary>
        /// Coroutine that waits while the player is dead and then for a fixed delay. It reapplies
        /// the latest local data to that machine's objects only if the machine is still active. The
        /// common list is not touched here.
        /// </summary>
        private System.Collections.IEnumerator UpdateOverclockStateDelayed(int playerId, int machine)
        {
            Utility.Console.Log(string.Format("Will update overclock state for {0}, {1}", playerId, machine));

            while (livePlayersContainer.IsPlayerDead(TargetType.Player, playerId))
            {
                yield return null;
            }

            //time for players in the machine to finish initialization
            yield return WaitCache.GetWait(0.75f);

            // Another switch during the wait makes this run stand down; the newer switch starts
            // its own update.
            if (machineContainer.GetActiveMachineId(TargetType.Player, playerId) == machine)
            {
                var overclockables = _overclockableObjectsPerMachine[machine];
                for (int i = 0; i < overclockables.Count; ++i)
                {
                    overclockables[i].LevelUp(_latestLocalData);
                }
                Utility.Console.Log(string.Format("Updated overclock state for {0}, {1}", playerId, machine));
            }
            else
            {
                Utility.Console.LogWarning(string.Format("Aborting overclock update for {0}, {1}. Player machine changed.", playerId, machine));
            }
            
            yield break;
        }

        /// <summary>
        /// Stores the prefab and audio name, and preallocates 10 instances through the same setup
        /// callback that Use receives.
        /// </summary>
        public void RegisterLevelUpEffectData(OverclockLevelUpEffectData overclockLevelUpEffectData)
        {
            _overclockLevelUpEffectData = overclockLevelUpEffectData;
            gameobjectPool.Preallocate(_overclockLevelUpEffectData.overclockEffectPrefab, 10, InitiateLevelUpEffect);
        }

        /// <summary>
        /// Each pooled instance starts inactive, returns itself to the pool through
        /// AutoRecycleBehaviour and is disabled after 20 seconds.
        /// </summary>
        private void InitiateLevelUpEffect(GameObject go)
        {
            go.SetActive(false);
            var autoRecycle = go.AddComponent<AutoRecycleBehaviour>();
            autoRecycle.SetPool(gameobjectPool);
            var disable = go.AddComponent<DisableAfterTime>();
            disable.life = 20f;
        }

        /// <summary>
        /// Looks up the seat afresh on each call, so the follower gets the seat of whichever
        /// machine is active at that moment. Returns null when the lookup fails, logging a warning
        /// for a missing key and the full exception for anything else.
        /// </summary>
        private Transform FollowSeatOfPlayer(int playerId)
        {
            Transform seat = null;
            try
            {
                seat = drivingSeatsContainer.GetDrivingSeat(TargetType.Player, playerId, machineContainer.GetActiveMachineId(TargetType.Player, playerId));
            }
            catch (Exception ex)
            {
                if(ex is KeyNotFoundException)
                {
                    Utility.Console.LogWarning("OverclockEffect: could not find seat for player {0}.".FormatWith(playerId));
                }
                else
                {
                    Debug.LogException(ex);
                }
            }
            return seat;
        }

        /// <summary>
        /// The visual and audio part sits in its own try block, so a failure there does not stop
        /// the level data from being applied below. The effect plays only for a living player
        /// within 190 units of the camera.
        /// </summary>
        private void HandleOnOverclockerLevelUp(int playerId, uint level, OverclockerLevelData levelData)
        {
            try
            {
                if (livePlayersContainer.IsPlayerAlive(TargetType.Player, playerId)
                    && cameraHelper.InRangeToMachine(TargetType.Player, playerId, MAX_EFFECT_DIST, true))
                {
                    Transform drivingSeat = drivingSeatsContainer.GetDrivingSeat(TargetType.Player, playerId, machineContainer.GetActiveMachineId(TargetType.Player, playerId));
                    // The setup callback is passed again so that instances created beyond the
                    // preallocated ones get the same components.
                    GameObject played = gameobjectPool.Use(_overclockLevelUpEffectData.overclockEffectPrefab, null, InitiateLevelUpEffect);
                    played.SetActive(true);
                    var transformFollower = _componentCache.Get<CustomClasses.TransformFollower>(played);
                    if(transformFollower != null)
                    {
                        transformFollower.SetFollowedTransformFunc(() => FollowSeatOfPlayer(playerId));
                    }
                    var effect = _componentCache.Get<LevelUpEffect>(played);
                    effect.LevelUp();
                    Fabric.EventManager.Instance.PostEvent(_overclockLevelUpEffectData.audioEffectName, EventAction.PlaySound, null, drivingSeat.gameObject);
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }

            // The active machine is read here because the local branch levels up only that
            // machine's list.
            int currMachine = machineContainer.GetActiveMachineId(TargetType.Player, playerId);
            ApplyModifiers(playerId, levelData);

            // For the local player, the data is kept for later switches and applied to the active
            // machine's objects and to the common objects. A remote player's data goes only to the
            // list stored under that player's id.
            if (playerTeamsContainer.IsMe(playerId, TargetType.Player))
            {
                _latestLocalData = levelData;

                List<IOverclockable> overclockables = _overclockableObjectsPerMachine[currMachine];
                for (int i = 0; i < overclockables.Count; ++i)
                {
                    overclockables[i].LevelUp(levelData);
                }
                for (int i = 0; i < _overclockableObjectsCommon.Count; ++i)
                {
                    _overclockableObjectsCommon[i].LevelUp(levelData);
                }

            }
            else
            {
                List<IOverclockable> overclockables;
                if (_remoteOverclockable.TryGetValue(playerId, out overclockables))
                {
                    for (int i = 0; i < overclockables.Count; ++i)
                    {
                        overclockables[i].LevelUp(levelData);
                    }
                }
            }
        }

        private void ApplyModifiers(int player, OverclockerLevelData data)
        {
        }

        /// <summary>
        /// On a local spawn, the array is sized once by machine count, and that machine's list is
        /// rebuilt from every MonoBehaviour under the board, including inactive ones. On a remote
        /// spawn, matching behaviours are appended to the player's existing list or to a new one.
        /// </summary>
        private void OnSpawnedIn(SpawnInParamaters p)
        {
            if (playerTeamsContainer.IsMe(p.playerId, TargetType.Player))
            {
                if (_overclockableObjectsPerMachine == null)
                {
                    _overclockableObjectsPerMachine = new List<IOverclockable>[CustomClasses.Simulation.MachinesContainer.GetMachineCount(TargetType.Player, p.playerId)];
                }

                _overclockableObjectsPerMachine[p.machineId] = new List<IOverclockable>();
                MonoBehaviour[] behaviours = p.preloadedMachine.machineBoard.GetComponentsInChildren<MonoBehaviour>(true);

                foreach (MonoBehaviour behaviour in behaviours)
                {
                    if (behaviour is IOverclockable)
                    {
                        _overclockableObjectsPerMachine[p.machineId].Add(behaviour as IOverclockable);
                    }
                }
            }
            else
            {
                List<IOverclockable> overclockables;
                if (!_remoteOverclockable.TryGetValue(p.playerId, out overclockables))
                {
                    overclockables = new List<IOverclockable>();
                }

                MonoBehaviour[] behaviours = p.preloadedMachine.machineBoard.GetComponentsInChildren<MonoBehaviour>(true);

                // In multiplayer, a remote object must also implement
                // IOverclockableForRemotePlayer; offline, every IOverclockable is taken.
                if (WorldSwitching.IsMultiplayer())
                {
                    foreach (MonoBehaviour behaviour in behaviours)
                    {
                        if (behaviour is IOverclockable && behaviour is IOverclockableForRemotePlayer)
                        {
                            overclockables.Add(behaviour as IOverclockable);
                        }
                    }
                }
                else
                {
                    foreach (MonoBehaviour behaviour in behaviours)
                    {
                        if (behaviour is IOverclockable)
                        {
                            overclockables.Add(behaviour as IOverclockable);
                        }
                    }
                }

                // Stores the list even when it was newly created above.
                _remoteOverclockable[p.playerId] = overclockables;
            }
        }

        private void OnSpawnedOut(SpawnOutParamaters data)
        {
            // Clears the list but keeps the key; a player that has no entry, such as the local
            // player, is skipped.
            List<IOverclockable> overclockables;
            if (_remoteOverclockable.TryGetValue(data.playerId, out overclockables))
            {
                overclockables.Clear();
            }
        }

        /// <summary>
        /// A component already in the list is rejected with a warning, so repeated registration
        /// cannot level the same object twice.
        /// </summary>
        internal void AddComponent(IOverclockable component)
        {
            if (_overclockableObjectsCommon.Contains(component))
            {
                Utility.Console.LogWarning(string.Format("Overclocker already contains this instance of {0}", component.GetType()));
                return;
            }
            
            _overclockableObjectsCommon.Add(component);
        }

        /// <summary>
        /// Creates the player's list on demand and adds the component without a duplicate check.
        /// The list is emptied when that player spawns out.
        /// </summary>
        internal void AddComponentForRemote(int playerId, IOverclockable component)
        {
            List<IOverclockable> overclockablesForRemote;
            if (!_remoteOverclockable.TryGetValue(playerId, out overclockablesForRemote))
            {
                overclockablesForRemote = new List<IOverclockable>();
            }

            overclockablesForRemote.Add(component);
            _remoteOverclockable[playerId] = overclockablesForRemote;
        }
    }
}
