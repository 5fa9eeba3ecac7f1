/*
 * Applies a fusion tower's change of owner on the client. Execute reads the tower's previous team,
 * plays the capture sound, writes the new team into the team container and announces the respawn.
 * It then plays the visual effect and the voice-over, both of which read the updated team. The
 * visual effect may call GraphicallyChangeTeam later through a callback; that method recolours the
 * tower and starts a coroutine that respawns its cubes frame by frame. These deferred steps work
 * from a copy of the dependency built in PlayEffect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fabric;
using Svelto.Command;
using Svelto.DataStructures;
using Svelto.IoC;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Simulation
{
    /// <summary>
    /// This class implements the actual Spawn of the tower.
    /// </summary>
    sealed class RespawnFusionTowerClientCommand : ICommand, IInjectableCommand
    {
        /// <summary>
        /// Set by Inject and required before Execute; a dependency of another type leaves it null.
        /// </summary>
        FusionTowerRespawnDependency _dependency;

        [Inject(true)]
        public HealingManager healingManager { private get; set; }

        [Inject(true)]
        public CubeHealingPropagator healingPropagator { private get; set; }

        #region Injections

        [Inject(true)] public MachineRootContainer rootContainer { private get; set; }
        [Inject(true)] public PlayerTeamsContainer teamContainer { private get; set; }
        [Inject(true)] public MachineSpawnDispatcher spawnDispatcher { private get; set; }
        [Inject(true)] public MinimapPresenter minimapPresenter { private get; set; }
        [Inject(true)] public ICommandFactory commandFactory { private get; set; }

        [Inject(true)] public NetworkMachineManager machineManager { private get; set; }
        #endregion

        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as FusionTowerRespawnDependency;
            return this;
        }

        public void Execute()
        {
            // Stays -1 if the lookup throws. PlayVoiceOver treats -1 as the tower having no
            // previous team.
            int prevTeam = -1;

            try
            {
                prevTeam = teamContainer.GetPlayerTeam(TargetType.FusionTower, _dependency.towerId);

                // A new team of -6 is replaced with Team.None here. If GetPlayerTeam throws first,
                // this replacement is skipped, which is why PlayEffect repeats it on its copy.
                if (_dependency.newTeamId == -6)
                {
                    _dependency.newTeamId = (int) PlayerTeams.Team.None;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }


            Utility.Console.Log("Respawn tower " + _dependency.towerId + " on team " + _dependency.newTeamId + ". previous team: " + prevTeam);

            int playerCountOnTeam = teamContainer.GetPlayersCountOnTeam(TargetType.FusionTower, _dependency.newTeamId);

            PlayAudioEffect(playerCountOnTeam, !teamContainer.IsMyTeam(_dependency.newTeamId), prevTeam);
            // The team must be written before PlayEffect and PlayVoiceOver, because both query the
            // container for the tower's current team. prevTeam was captured before this change.
            SetTeam();
            SendRespawnMessage();

            PlayEffect(prevTeam);

            PlayVoiceOver(prevTeam);
        }
        
        void GraphicallyChangeTeam(FusionTowerRespawnDependency _dependencyCopy)
        {
            // Both lookups run after SetTeam, so they reflect the new owner.
            bool spawningIsHidden = teamContainer.IsOnMyTeam(TargetType.FusionTower, _dependencyCopy.towerId);
            int team = teamContainer.GetPlayerTeam(TargetType.FusionTower, _dependencyCopy.towerId);
            
            // A spectator viewing a Blue-owned tower gets the same hidden treatment as a tower on
            // the local team.
            if (LobbyClientUnity.GetMyTeam() == (int) PlayerTeams.Team.Spectators && team == (int) PlayerTeams.Team.Blue)
            {
                spawningIsHidden = true;
            }

            TeamColourUtility.SetRobotTeamColors(!spawningIsHidden,
                rootContainer.GetMachineRoot(TargetType.FusionTower, _dependencyCopy.towerId), team);

            // The cube respawn runs as a coroutine so it can be spread over several frames.
            TaskRunner.Instance.Run(RespawnTowerCubes(_dependencyCopy));
        }

        void SetTeam()
        {
            teamContainer.ChangePlayerTeam(TargetType.FusionTower, _dependency.towerId, _dependency.newTeamId);
        }

        void SendRespawnMessage()
        {
            spawnDispatcher.RaiseEntityRespawnedIn(TargetType.FusionTower, _dependency.towerId, _dependency.newTeamId);
        }

        void UpdateMinimap(bool isMyTeam, int teamId, FusionTowerRespawnDependency _dependencyCopy)
        {
            minimapPresenter.SetTowerOwner(isMyTeam, _dependencyCopy.towerId, teamId);
        }

        void PlayEffect(int prevTeam)
        {
            // A separate dependency object is built from the serialised form. The callback, which
            // ChangeTeam may run later, therefore reads its own instance instead of the command's
            // field.
            FusionTowerRespawnDependency _dependencyCopy = new FusionTowerRespawnDependency(_dependency.Serialise());
            if (_dependencyCopy.newTeamId == -6)
            {
                _dependencyCopy.newTeamId = (int) PlayerTeams.Team.None;
            }

            bool spawningIsHidden = teamContainer.IsOnMyTeam(TargetType.FusionTower, _dependencyCopy.towerId);
            GameObject tower = rootContainer.GetMachineRoot(TargetType.FusionTower, _dependencyCopy.towerId);
            FusionTowerEffect effect = tower.GetComponentInChildren<FusionTowerEffect>();
            CubeFusionTower cubeFusionTower = tower.GetComponentInChildren<CubeFusionTower>();
            
            if (effect != null)
            {
                // The effect is responsible for invoking GraphicallyChangeTeam through this
                // callback. When there is no effect, it is called immediately in the else branch.
                effect.ChangeTeam(spawningIsHidden, () =>
                    {
                        GraphicallyChangeTeam(_dependencyCopy);
                    },
                    _dependencyCopy.newTeamId, prevTeam);

            }
            else
            {
                GraphicallyChangeTeam(_dependencyCopy);
                Utility.Console.LogError(string.Format("Found no FusionTowerEffect on fusion tower id {0}", _dependencyCopy.towerId));
            }

            if (cubeFusionTower != null)
            {
                cubeFusionTower.SwitchColours(spawningIsHidden, _dependencyCopy.newTeamId);
            }
            else
            {
                Utility.Console.LogError(string.Format("Found no CubeFusionTower on fusion tower id {0}", _dependencyCopy.towerId));
            }

            // The minimap receives the hidden flag as its isMyTeam argument, along with the new
            // team id.
            UpdateMinimap(spawningIsHidden, _dependencyCopy.newTeamId, _dependencyCopy);
        }

        IEnumerator RespawnTowerCubes(FusionTowerRespawnDependency _dependencyCopy)
        {
            //the tower has been respawned so it has full hp so we can categorise all the cubes the cube build progress
            //it's not something that should be done here, there are respawn commands that deal with this and set the cube build progress accordingly
            //the defensive towers for example doesn't do partial respawn
            int towerId = _dependencyCopy.towerId;
            // The same combined key, built with index 0, is used for both the healing manager and
            // the healing propagator.
            int combinedKey = LookupKey.GetCombinedKey(TargetType.FusionTower, towerId, 0);
            healingManager.PrepareForRespawn(combinedKey);

            this.UpdateMeshDamage(towerId);
            
            var cubes = healingPropagator.GetCurableCubes(combinedKey);
            // The list is read once. The loop calls RespawnCubes on it once per frame, yielding
            // between passes, for as long as the list still holds cubes.
            while (cubes.Count > 0)
            {
                FasterList<InstantiatedCube> deadCubes;
                healingManager.RespawnCubes(cubes, TargetType.FusionTower, towerId,
                    (int)Simulation.Hardware.Weapons.WeaponSlotType.None, out deadCubes);

                yield return null;
            }
        }

        private void UpdateMeshDamage(int towerId)
        {
            GameObject machineRoot = rootContainer.GetMachineRoot(TargetType.FusionTower, towerId);

            ChunkMeshUpdater updater = machineRoot.GetComponentInChildren<ChunkMeshUpdater>();
            if (updater != null)
            {
                IMachineMap mapController = machineManager.GetMachineMap(TargetType.FusionTower, towerId);
                
                // The tower's remaining cubes are passed as the second argument to UpdateIndices
                // and as the first argument to UpdateDamagedIndices.
                HashSet<InstantiatedCube> damagedCubes = mapController.GetRemainingCubes();
                
                updater.UpdateIndices(null, damagedCubes);
                updater.UpdateDamagedIndices(damagedCubes, null);
            }
        }

        private void PlayVoiceOver(int previousTeam)
        {
            var noPreviousTeam = previousTeam == -1;
            var wasMyTeam = teamContainer.IsMyTeam(previousTeam);
            var isMyTeam = teamContainer.IsOnMyTeam(TargetType.FusionTower, _dependency.towerId);

            // Voice-over plays only when the tower had no previous team, or when it moved between
            // the local side and the other side. For example, a tower passing from one non-local
            // team to another stays silent.
            if (!noPreviousTeam && isMyTeam == wasMyTeam)
            {
                return;
            }

            // This default is used when the tower id is not 0 to 3.
            AudioFabricGameEvents audioEvent = AudioFabricGameEvents.TFTCapturedByAllyVO;

            switch (_dependency.towerId)
            {
                //Tungsten
                case 0:
                    // In each case the first two branches pick the same ally event. The choice
                    // therefore reduces to the ally event when the tower is now on the local team,
                    // and the enemy event otherwise.
                    if (noPreviousTeam & isMyTeam)
                    {
                        audioEvent = AudioFabricGameEvents.TFTCapturedByAllyVO;
                    }
                    else if (isMyTeam)
                    {
                        audioEvent = AudioFabricGameEvents.TFTCapturedByAllyVO;
                    }
                    else
                    {
                        audioEvent = AudioFabricGameEvents.TFTCapturedByEnemyVO;
                    }

                    break;
                case 1:
                    if (noPreviousTeam & isMyTeam)
                    {
                        audioEvent = AudioFabricGameEvents.RFTCapturedByAllyVO;
                    }
                    else if (isMyTeam)
                    {
                        audioEvent = AudioFabricGameEvents.RFTCapturedByAllyVO;
                    }
                    else
                    {
                        audioEvent = AudioFabricGameEvents.RFTCapturedByEnemyVO;
                    }

                    break;
                case 2:
                    if (noPreviousTeam & isMyTeam)
                    {
                        audioEvent = AudioFabricGameEvents.BFTCapturedByAllyVO;
                    }
                    else if (isMyTeam)
                    {
                        audioEvent = AudioFabricGameEvents.BFTCapturedByAllyVO;
                    }
                    else
                    {
                        audioEvent = AudioFabricGameEvents.BFTCapturedByEnemyVO;
                    }

                    break;
                case 3:
                    if (noPreviousTeam & isMyTeam)
                    {
                        audioEvent = AudioFabricGameEvents.LFTCapturedByAllyVO;
                    }
                    else if (isMyTeam)
                    {
                        audioEvent = AudioFabricGameEvents.LFTCapturedByAllyVO;
                    }
                    else
                    {
                        audioEvent = AudioFabricGameEvents.LFTCapturedByEnemyVO;
                    }

                    break;
            }

            Utility.Console.Log(string.Format("Tower capture VO event: {0}", audioEvent));

            // The voice-over command is configured through this callback with the chosen event's
            // name.
            commandFactory.Execute<PlayVOCommand>(cmd =>
                {
                    cmd.InjectAudioEvent(AudioFabricEvent.Name(audioEvent));
                }
            );
        }
        void PlayAudioEffect(int newCount, bool enemyCaptured, int towerPreviousTeam)
        {
            Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.FusionTowerCaptured);
        }
    }
}
