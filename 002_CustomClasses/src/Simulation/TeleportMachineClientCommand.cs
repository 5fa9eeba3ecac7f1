/*
 * Teleports a player's machine on the client, either instantly or by destroying and respawning it.
 * With NoAnim, the rigidbody is moved so the preloaded machine's rotated initial centre of mass
 * lands on the target position. Otherwise a living machine is self-destructed, reported as
 * teleporting, marked dead and may play the teleport-out sound. After animDelay the respawner
 * places the machine at the target. If requested, the first simulation camera that is not a team
 * camera is found and cached, and its starting angle is reset shortly afterwards.
 */
using CustomClasses;
using CustomClasses.Simulation;
using Fabric;
using Simulation;
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
	sealed class TeleportMachineClientCommand : ICommand, IInjectableCommand
	{	
		CustomClasses.TeleportMachineDependency _dep;
		string _teleportOutSoundEvent = "KUB_DEMO_fabric_vfx_kube_teleport_seq";
		SimulationCamera _simCamera;

		[Inject(optional = true)]
		internal DestructionReporter            destructionReporter     { private get; set; }
		[Inject(optional = true)]
		internal MachineRespawner               machineRespawner        { private get; set; }
		[Inject(optional = true)]
		internal RigidbodyDataContainer         rigidbodyData           { private get; set; }
		[Inject(optional = true)]
		internal ICommandFactory				commandFactory          { private get; set; }
		[Inject(optional = true)]
		internal PlayerNamesContainer           playerNames             { private get; set; }
		[Inject(optional = true)]
		internal MachinePreloader               machinePreloader        { private get; set; }
		[Inject(optional = true)]
		internal PlayerTeamsContainer           teamsContainer          { private get; set; }
		[Inject(optional = true)]
		internal LivePlayersContainer			livePlayersContainer	{ private get; set; }
		[Inject(optional = true)]
		internal MachinesContainer              machineContainer        { private get; set; }

		public ICommand Inject<T>(T dependency)
		{
			_dep = dependency as TeleportMachineDependency;
			return this;
		}

		public void Execute()
		{
			// Builds a new dependency from the serialised form of the injected one. The rest of
			// Execute reads from this instance, except resetCamera, which is read from _dep inside
			// the delayed callback.
			var teleport = new TeleportMachineDependency(_dep.Serialise());
			var playerId = teleport.playerId;

			var pRigidbody2 = rigidbodyData.GetRigidBodyData (TargetType.Player, playerId);
			var worldCenterOfMass = pRigidbody2.worldCenterOfMass;
			var rotation = pRigidbody2.rotation;

			if (teleport.animType == TeleportType.NoAnim)
            {
                var pos = teleport.position;
                var rot = teleport.rotation;
                var pName = playerNames.GetPlayerName(playerId);
				var machinePreloaded = machinePreloader.GetPreloadedMachine(pName, machineContainer.GetActiveMachineId(TargetType.Player, playerId));
				// The stored centre of mass is in machine space, so it is first rotated by the
				// target rotation. Subtracting the result from pos puts the centre of mass at pos.
				// For example, an offset of (0,1,0) with a 180° turn about z becomes (0,-1,0), so
				// the rigidbody position becomes pos + (0,1,0).
				var newCenterOfMass = rot*(machinePreloaded.machineInfo.InitialCenterOfMass);

				pRigidbody2.position = pos - newCenterOfMass;
				pRigidbody2.rotation = rot;
            }
            else
            {
				// A machine that is already dead skips destruction and sound but is still
				// respawned after the delay.
				if (livePlayersContainer.IsPlayerAlive (TargetType.Player, playerId))
                {

                    var selfDestruct = commandFactory.Build<SelfDestructClientCommand>(playerId);

                    // Explosion and cube particles play only for SelfDestruct_Respawn_Anim; the
                    // other animated types destroy the machine without them.
                    bool selfDestAnims = teleport.animType == TeleportType.SelfDestruct_Respawn_Anim;
                    selfDestruct.playExplosion = selfDestAnims;
                    selfDestruct.playCubeDestructionParticles = selfDestAnims;
                    selfDestruct.Execute();

                    destructionReporter.MachineTeleportingAnimation(playerId);
					livePlayersContainer.MarkAsDead(TargetType.Player, playerId);

                    if (teleport.animType == TeleportType.Respawn_Anim_TeleportOut_Sound)
                    {
                        Fabric.EventManager.Instance.PostEvent(_teleportOutSoundEvent, EventAction.PlaySound, pRigidbody2.gameObject);
                    }
					else if (teleport.animType == TeleportType.Respawn_Anim_TeleportOut_LocalSound && teamsContainer.IsMe(playerId, TargetType.Player))
                    {
                        Fabric.EventManager.Instance.PostEvent(_teleportOutSoundEvent, EventAction.PlaySound, pRigidbody2.gameObject);
                    }
                }

                TaskRunner.Instance.RunWithDelay(() =>
                    {
                        var spawnPoint = new SpawnPointDependency(teleport.position, teleport.rotation, playerId, 0);
                        machineRespawner.StartRespawn(spawnPoint, false);

                        if (_dep.resetCamera)
                        {
                            // The camera search skips team cameras and runs only while _simCamera
                            // is still unset on this command instance.
                            if (_simCamera == null)
                            {
                                var foundCameras = GameObject.FindObjectsOfType<SimulationCamera>();
                                
                                foreach (var foundCamera in foundCameras)
                                {
                                    if (!(foundCamera is SimulationTeamCamera))
                                    {
                                        _simCamera = foundCamera;
                                        break;
                                    }
                                }
                            }

                            // The starting angle is reset 0.05 s after the respawn has been
                            // started.
                            TaskRunner.Instance.RunWithDelay(() => { _simCamera.InitializeStartingAngle(); }, .05f);
                        }
                    },
                    teleport.animDelay);
            }
		}
	}
}
