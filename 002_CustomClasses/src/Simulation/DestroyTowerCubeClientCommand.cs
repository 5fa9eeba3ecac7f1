/*
 * Client-side handling of a report that cubes on a fusion tower were destroyed. Inject stores the
 * payload and must run before Execute. Execute acknowledges the pending fire state, parses the hit
 * data into destruction groups, replays the shooter's weapon effect and finally applies the
 * destruction, all with the FusionTower target type.
 */
using CustomClasses;
using Svelto.Command;
using Svelto.IoC;
using System.Collections.Generic;

namespace Simulation
{
    sealed class DestroyTowerCubeClientCommand : ICommand, IInjectableCommand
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
            // A payload of any other type leaves the field null, and Execute would then throw on
            // first use.
            _dependency = dependency as DestroyCubeDependency;
           
            return this;
        }

        public void Execute()
        {
            fireStateSync.ReceivedFireResponse(_dependency, TargetType.FusionTower);
            var destructionGroupOfCubes = new Dictionary<int, DestructionGroup>();
            cubeParser.ParseDestroyedData(destructionGroupOfCubes, TargetType.FusionTower, _dependency.timeStamp, _dependency.shooterPlayerId, _dependency.hitCubeInfo);

            // Only the first entry of hitCubeInfo is used here, so the payload needs at least one
            // hit.
            weaponFire.FireRemoteClientWeapons(TargetType.FusionTower, _dependency.hitCubeInfo[0], false, _dependency.weaponGridKey, _dependency.shooterPlayerId, _dependency.shooterMachineId, _dependency.hitEffectOffset);

            destructionManager.PerformDestruction(destructionGroupOfCubes, _dependency.shooterPlayerId, _dependency.weaponGridKey, TargetType.FusionTower, true);
        }
    }
}
