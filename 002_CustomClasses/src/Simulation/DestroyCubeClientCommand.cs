using Svelto.Command;
using Svelto.IoC;
using System.Collections.Generic;

namespace Simulation
{
    /// <summary>
    /// The server's answer to a hit on a robot: the cubes it confirms are parsed, the shot's effect
    /// is played on the shooter's weapon and the cubes are destroyed.
    /// </summary>
    internal sealed class DestroyCubeClientCommand : ICommand, IInjectableCommand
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
            fireStateSync.ReceivedFireResponse(_dependency, TargetType.Player);

            var destroyGroup = new Dictionary<int, DestructionGroup>();
            cubeParser.ParseDestroyedData(destroyGroup, TargetType.Player, _dependency.timeStamp, _dependency.shooterPlayerId, _dependency.hitCubeInfo);

            if (_dependency.hitCubeInfo.Count > 0)
                weaponFire.FireRemoteClientWeapons(TargetType.Player, _dependency.hitCubeInfo[0], false, _dependency.weaponGridKey, _dependency.shooterPlayerId, _dependency.shooterMachineId, _dependency.hitEffectOffset);
            destructionManager.PerformDestruction(destroyGroup, _dependency.shooterPlayerId, _dependency.weaponGridKey, TargetType.Player, true);
        }
    }
}
