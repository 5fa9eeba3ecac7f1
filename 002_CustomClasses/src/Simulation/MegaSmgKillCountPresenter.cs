/*
 * Tracks how many kills the local player makes with a mega SMG and shows that count on a label.
 * When the local player spawns in classic mode with such a weapon, it loads the stored total from
 * the player-stats service. A successful load adds that total to the running count and registers
 * the label to be shown at game start. AddKill counts each later kill and updates the label, which
 * requires the view to have registered itself first.
 */
using System.Collections.Generic;
using Svelto.IoC;
using Svelto.ServiceLayer;
using UnityEngine;

namespace Simulation
{
    sealed class MegaSmgKillCountPresenter : IInitialize
    {
        public const string MEGA_SMG_KILL_COUNT = "megaSmgKillCount";

        private MegaSmgKillCountView _view;

        private uint _killCount;

        [Inject(true)] internal MachineSpawnDispatcher spawnDispatcher { private get; set; }
        [Inject(true)] internal PlayerTeamsContainer playerTeamsContainer { private get; set; }
        [Inject(true)] internal CubeRatingData cubeData { private get; set; }
        [Inject(true)] internal IServiceRequestFactory serviceFactory { private get; set; }
        [Inject(true)] internal GameStartDispatcher gameStartDispatcher { private get; set; }

        public void OnDependenciesInjected()
        {
            spawnDispatcher.onSpawnedIn += HandleonSpawnedIn;
        }

        public void RegisterView(MegaSmgKillCountView megaSmgKillCountView)
        {
            _view = megaSmgKillCountView;
        }

        public void AddKill(int awardedPlayerId, bool isMegaSmgKIll)
        {
            // Only kills credited to the local player and flagged as mega SMG count.
            if (playerTeamsContainer.IsMe(awardedPlayerId, TargetType.Player) && isMegaSmgKIll)
            {
                // Counts both before and after the stored total loads, because the load adds to
                // this value instead of replacing it.
                _killCount++;
                _view.SetKillCountLabel(_killCount);
            }
        }

        private void HandleonSpawnedIn(SpawnInParamaters data)
        {
            // The stats load starts only when all three conditions hold: the spawned player is the
            // local player, the mode is classic, and the machine carries a mega SMG.
            if (playerTeamsContainer.IsMe(data.playerId, TargetType.Player) &&
                WorldSwitching.GetGameModeType() == GameModeType.ClassicMode &&
                HasPlayerMegaSmg(data.preloadedMachine.weaponList, data.preloadedMachine.machineMap))
            {
                LoadMegaSmgKillCount();
            }
        }

        /// <summary>
        /// Weapon keys are packed grid positions; each is decoded with Byte3.KeyGrid to find the
        /// cell holding the weapon.
        /// </summary>
        private bool HasPlayerMegaSmg(Dictionary<uint, InstantiatedWeapon> weaponList, IMachineMap machineMap)
        {
            foreach (var key in weaponList.Keys)
            {
                MachineCell machineCell = machineMap.GetCellAt(Byte3.KeyGrid(key));
                if (IsMegaSmg(machineCell.info))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A weapon counts as a mega SMG when its category is LaserCannon and its cube type is
        /// flagged as a megabot.
        /// </summary>
        private bool IsMegaSmg(InstantiatedCube info)
        {
            return info.persistentCubeData.weaponCategory == WeaponCategory.LaserCannon &&
                cubeData.IsMegabot(info.persistentCubeData.cubeType);
        }

        private void LoadMegaSmgKillCount()
        {
            IServiceRequest serviceRequest = serviceFactory
                                                 .Create<ILoadPlayerStatsRequest>()
                                                 .SetAnswer(
                                                     new ServiceAnswer<Dictionary<string, uint>>(OnLoadSuccess,
                                                                                                 OnLoadFailed));

            serviceRequest.Execute();
        }

        private void OnLoadSuccess(Dictionary<string, uint> stats)
        {
           // A missing stats key leaves the count unchanged.
           if(stats.ContainsKey(MEGA_SMG_KILL_COUNT))
           {
               _killCount += stats[MEGA_SMG_KILL_COUNT];
           } 

            // The label stays hidden until the game-start dispatcher calls ShowGui.
            gameStartDispatcher.Register(ShowGui);
        }

        private void ShowGui()
        {
            _view.SetKillCountLabel(_killCount);
            _view.gameObject.SetActive(true);
        }

        /// <summary>
        /// After a failed load, the label is updated with the session count but left inactive, and
        /// a standard error window is shown.
        /// </summary>
        private void OnLoadFailed(ServiceBehaviour behaviour)
        {
            _view.SetKillCountLabel(_killCount);
            ErrorWindow.ShowStandardErrorWindow(behaviour);
        }
    }
}
