using System.Collections.Generic;
using Svelto.Command;
using Svelto.IoC;

namespace Simulation
{
    /// <summary>
    /// The server's answer to a healing beam's hits on robots: confirmed damage is applied through
    /// the destruction manager and confirmed heals through the healing manager. The base and tower
    /// variants only change the target type.
    /// </summary>
    internal class NanoBeamHitsClientCommand : ICommand, IInjectableCommand
    {
        [Inject(true)]
        public DestructionManager destructionManager { private get; set; }

        [Inject(true)]
        public HealingManager healingManager { private get; set; }

        [Inject(true)]
        public HitCubesParser cubeParser { private get; set; }

        [Inject(true)]
        public IWeaponFireStateSync fireStateSync { private get; set; }

        BeamHitsDependency _dependency;

        protected virtual TargetType targetType
        {
            get { return TargetType.Player; }
        }

        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as BeamHitsDependency;
            return this;
        }

        public void Execute()
        {
            if (_dependency.isHealing)
                fireStateSync.ReceivedNanoHealResponse(_dependency, targetType);
            else
                fireStateSync.ReceivedNanoFireResponse(_dependency, targetType);

            if (_dependency.destroyedCubes.Count > 0)
            {
                var destroyGroup = new Dictionary<int, DestructionGroup>();
                cubeParser.ParseDestroyedData(destroyGroup, targetType, _dependency.timeStamp, _dependency.shooter, _dependency.destroyedCubes);
                destructionManager.PerformDestruction(destroyGroup, _dependency.shooter, _dependency.weaponGridKey, targetType, true);
            }

            if (_dependency.healedCubes.Count > 0)
            {
                var healGroup = new Dictionary<int, DestructionGroup>();
                cubeParser.ParseHealedData(healGroup, _dependency.shooter, _dependency.healedCubes);
                healingManager.PerformHealing(healGroup, _dependency.shooter, targetType);
            }
        }
    }
}
