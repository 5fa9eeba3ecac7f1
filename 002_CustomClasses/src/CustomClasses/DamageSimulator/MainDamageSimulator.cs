/*
 * Sets up the damage simulator game state on top of MainSimulation. It adds its own camera
 * controller and PlayerLock to the container and registers them as priority and late tickables,
 * next to an injected damage inflictor and healer. It also swaps the container hooks for
 * DamageSimulatorHooks.
 */
using CustomClasses.SveltoExt;
using CustomClasses.UI;
using Framework.Tick;
using Svelto.IoC;
using Simulation;
using System.Runtime.CompilerServices;
using CustomClasses.Mothership.CubeTags;

namespace CustomClasses.DamageSimulator
{
    class MainDamageSimulator : MainSimulation
    {
        public MainDamageSimulator() : base(GameState.DamageSimulator) { }

        protected override void SetupContainer()
        {
            base.SetupContainer();
            // Both types are bound here so that the later Build calls for them can resolve through
            // the container.
            container.BindSelf<DamageSimulatorCameraController>();
            container.BindSelf<PlayerLock>();

        }

        protected override void BuildClasses()
        {
            container.Build<DamageSimulatorCameraController>();
            base.BuildClasses();
        }

        protected override void SetupTickables()
        {
            base.SetupTickables();
            AddPriorityTickable(container.Build<DamageSimulatorCameraController>());
            AddLateTickable(container.Build<PlayerLock>());
            // The inflictor and healer are created directly and only injected; they are not bound
            // in the container.
            AddTickable(container.Inject(new DamageSimulatorDamageInflictor()));
            AddTickable(container.Inject(new DamageSimulatorHealer()));
        }

        protected override void SetupEntitySystem()
        {
            base.SetupEntitySystem();

            AddComponent(container.Build<DamageSimulatorCameraController>());
        }

        protected override IContainerHooks SetupContainerHooks() => new DamageSimulatorHooks();
    }
}
