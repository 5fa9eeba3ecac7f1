/*
 * Applies a reported hit on a team base. It acknowledges the fire response, parses the hit cubes
 * into destruction groups, plays the shooter's weapon fire on this client, and then performs the
 * destruction.
 */
using Svelto.Command;
using Svelto.IoC;
using System.Collections.Generic;

namespace Simulation
{
    internal sealed class DestroyBaseCubeClientCommand : ICommand, IInjectableCommand
    {
        [Inject(true)]
        public DestructionManager destructionManager { private get; set; }

        [Inject(true)]
        public HitCubesParser cubeParser { private get; set; }

        [Inject(true)]
        public RemoteClientWeaponFire weaponFire { private get; set; }

        [Inject(true)]
        public IWeaponFireStateSync fireStateSync { private get; set; }

        DestroyCubeDependency _dependency;

        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as DestroyCubeDependency;
            return this;
        }

        public void Execute()
        {
            fireStateSync.ReceivedFireResponse(_dependency, TargetType.TeamBase);

            // A fresh dictionary is made on each run, filled by ParseDestroyedData and then handed
            // to PerformDestruction, so parsing must come first.
            var destroyGroup = new Dictionary<int, DestructionGroup>();
            cubeParser.ParseDestroyedData(destroyGroup, TargetType.TeamBase, _dependency.timeStamp, _dependency.shooterPlayerId, _dependency.hitCubeInfo);

            // Only the first hit cube entry is used for the fire effect, so hitCubeInfo must hold
            // at least one entry.
            weaponFire.FireRemoteClientWeapons(TargetType.TeamBase, _dependency.hitCubeInfo[0], false, _dependency.weaponGridKey, _dependency.shooterPlayerId, _dependency.shooterMachineId, _dependency.hitEffectOffset);
            destructionManager.PerformDestruction(destroyGroup, _dependency.shooterPlayerId, _dependency.weaponGridKey, TargetType.TeamBase, true);
        }
    }
}
