/*
 * Keeps a health cache for the local player's cubes and sends it to a save service just before the
 * world switches. Damage and destruction events overwrite a cube's cached health under its grid
 * key, heal events remove or update entries, and respawn events drop them. A coroutine registered
 * with the world switcher sends the cache outside the mothership, then holds the switch until the
 * service answers. Reporter subscriptions are made after injection and removed when the framework
 * is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using CustomClasses;
using CustomClasses.Simulation;
using Svelto.Context;
using Svelto.DataStructures;
using Svelto.IoC;
using Svelto.ServiceLayer;

namespace Simulation
{
    internal sealed class CubeDamageTracker : IWaitForFrameworkDestruction, IInitialize
    {
        /// <summary>
        /// True from the moment a save request is started until its success or failure callback
        /// runs; OnPreSwitchWorld polls it.
        /// </summary>
        bool _sendingDamagedCubes;

        [Inject(true)]
        public DestructionReporter destructionReporter { private get; set; }

        [Inject(true)]
        public HealingReporter healingReporter { private get; set; }

        [Inject(true)]
        public PlayerTeamsContainer playerTeamsContainer { private get; set; }

        [Inject(true)]
        public MachinesContainer machineContainer { private get; set; }

        [Inject(true)]
        public IServiceRequestFactory serviceFactory { private get; set; }

        [Inject(true)]
        public IDispatchWorldSwitching worldSwitch { private get; set; }

        [Inject(true)]
        public CubeRatingData ratingData { private get; set; }

        /// <summary>
        /// Maps a cube's grid key to its last seen health; pilot seats are never stored.
        /// </summary>
        readonly Dictionary<uint, uint> _cubesHealth = new Dictionary<uint, uint>();

        public void OnDependenciesInjected()
        {
            destructionReporter.OnLocalPlayerCubesDestroyed += LocalPlayerCubesDestroyed;
            destructionReporter.OnLocalPlayerCubeDamaged += LocalPlayerCubesDamaged;
            healingReporter.OnPlayerCubesRespawned += HandleOnPlayerCubesRespawned;
            healingReporter.OnPlayerCubesHealed += HandleOnPlayerCubesHealed;
            // Calling the iterator only creates the coroutine object; its body, and so the send,
            // runs when the dispatcher first enumerates it during a switch.
            worldSwitch.OnWorldIsSwitching.Add(OnPreSwitchWorld());
        }

        void UpdateHealth(FasterList<InstantiatedCube> cubes)
        {
            // Check all cubes that we've damaged this round, and add to our health cache dictionary
            for (int i = 0; i < cubes.Count; i++)
            {
                InstantiatedCube cube = cubes[i];

                if (ratingData.IsPilotSeat(cube.CubeType))
                    continue; // pilot seats are not added to the damage cache

                uint key = cube.gridPos.GridKey();
                // Later events overwrite earlier ones, so the cache holds only the latest health,
                // e.g. hits leaving 80 then 55 store 55.
                _cubesHealth[key] = (uint) cube.health;          
            }
        }

        void HandleOnPlayerCubesHealed(int arg1, int hitPlayerId, FasterList<InstantiatedCube> cubes, TargetType shooterTargetType)
        {
            if (!playerTeamsContainer.IsMe(hitPlayerId, TargetType.Player))
                return; // someone else healed, we don't need to cache

            int currentMachineId = machineContainer.GetActiveMachineId(TargetType.Player, hitPlayerId);

            // Heals are cached only under the same active-machine-id-of-0 condition the damage
            // handlers use.
            if (currentMachineId != 0)
                return;

            // check all healed cubes, and remove them from our cache (since they are no longer damaged)
            for (int i = 0; i < cubes.Count; i++)
            {
                InstantiatedCube instantiatedCube = cubes[i];

                if (ratingData.IsPilotSeat(instantiatedCube.CubeType))
                    continue; // pilot seats are not added to the damage cache

                uint cubeKey = instantiatedCube.gridPos.GridKey();
                // A cube healed back to full, e.g. 100 of 100, has no damage left to save, so its
                // entry goes; a partial heal to 70 stores 70.
                if (instantiatedCube.health == instantiatedCube.totalHealth)
                    _cubesHealth.Remove(cubeKey);
                else
                    _cubesHealth[cubeKey] = (uint) instantiatedCube.health;
            }
        }

        void HandleOnPlayerCubesRespawned(int shooterGearID, int hitPlayerId, FasterList<InstantiatedCube> cubes, TargetType shooterTargetType)
        {
            // Unlike the heal handler, no active machine check is made here, so any respawn of
            // this player clears the matching entries.
            if (playerTeamsContainer.IsMe(hitPlayerId, TargetType.Player))
            {
                // we respawned, reset our cache for cubes pre-respawn, since all will be at max health
                for (int i = 0; i < cubes.Count; i++)
                {
                    InstantiatedCube instantiatedCube = cubes[i];

                    if (ratingData.IsPilotSeat(instantiatedCube.CubeType))
                        continue; // pilot seats are not added to the damage cache

                    uint key = instantiatedCube.gridPos.GridKey();

                    _cubesHealth.Remove(key);
                }
            }
        }

        IEnumerator OnPreSwitchWorld()
        {
            // In the mothership nothing is sent, so the loop below only waits if an earlier
            // request is still pending.
            if (!WorldSwitching.isMothership)
                SendDamagedCubeRequest();

            // Yielding null each step keeps the switch waiting until a save callback clears the
            // flag.
            while (_sendingDamagedCubes)
                yield return null;
        }

        void LocalPlayerCubesDestroyed(int shooterId, FasterList<InstantiatedCube> destroyedCubes, bool machineDestroyed)
        {
            // The reporter's events are for the local player only, so its id is looked up rather
            // than passed in.
            int currentMachineId = machineContainer.GetActiveMachineId(TargetType.Player, playerTeamsContainer.localPlayerId);

            if (currentMachineId != 0)
                return;

            UpdateHealth(destroyedCubes);
        }

        void LocalPlayerCubesDamaged(int shooterId, FasterList<InstantiatedCube> damagedCubes)
        {
            int currentMachineId = machineContainer.GetActiveMachineId(TargetType.Player, playerTeamsContainer.localPlayerId);

            if (currentMachineId != 0)
                return;

            UpdateHealth(damagedCubes);
        }

        void SendDamagedCubeRequest()
        {
            // Only continue if there is any damage to send
            if (_cubesHealth.Count > 0)
            {
                // Set before Execute so a callback that answers during Execute still leaves the
                // flag cleared.
                _sendingDamagedCubes = true;
                var damagedCubesDependency = new SaveDamagedCubesDependency();
                damagedCubesDependency.cubesDamagedHealths = _cubesHealth;
                IServiceRequest request = serviceFactory.Create<ISaveDamagedCubesRequest, SaveDamagedCubesDependency>(damagedCubesDependency)
                    .SetAnswer(new ServiceAnswer<bool>(OnSaveSuccess, OnSaveFailed));
                request.Execute();

                // Emptied once the request is started, so a later send carries only damage
                // recorded after this point.
                _cubesHealth.Clear();
            }
        }

        void OnSaveSuccess(bool completed)
        {
            _sendingDamagedCubes = false;
        }

        void OnSaveMachineDestroyedSuccess(bool completed)
        {
            _sendingDamagedCubes = false;
        }

        /// <summary>
        /// The error is shown and the flag still cleared, so a failed save does not hold the world
        /// switch forever.
        /// </summary>
        void OnSaveFailed(ServiceBehaviour behaviour)
        {
            ErrorWindow.ShowStandardErrorWindow(behaviour);
            _sendingDamagedCubes = false;
        }

        /// <summary>
        /// Removes the four reporter handlers added in OnDependenciesInjected.
        /// </summary>
        public void OnFrameworkDestroyed()
        {
            destructionReporter.OnLocalPlayerCubesDestroyed -= LocalPlayerCubesDestroyed;
            destructionReporter.OnLocalPlayerCubeDamaged -= LocalPlayerCubesDamaged;
            healingReporter.OnPlayerCubesRespawned -= HandleOnPlayerCubesRespawned;
            healingReporter.OnPlayerCubesHealed -= HandleOnPlayerCubesHealed;
        }
    }
}
