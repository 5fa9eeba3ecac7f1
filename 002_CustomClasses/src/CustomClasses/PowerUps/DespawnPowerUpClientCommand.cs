using Svelto.IoC;
using Svelto.Command;

namespace CustomClasses.PowerUps
{
    internal sealed class DespawnPowerUpClientCommand : ICommand, IInjectableCommand
    {
        private DespawnPowerUpDependency _dependency;

        [Inject]
        public PowerUpManager powerUpManager { private get; set; }

        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as DespawnPowerUpDependency;
            return this;
        }

        public void Execute()
        {
            powerUpManager.UnregisterPowerUp(_dependency.instanceId);
        }
    }
}
