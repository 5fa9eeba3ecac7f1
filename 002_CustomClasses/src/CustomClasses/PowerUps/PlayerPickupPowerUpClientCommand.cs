using Svelto.IoC;
using Svelto.Command;
using Utility;

namespace CustomClasses.PowerUps
{
    /// <summary>
    /// The picked power-up leaves the map, then listeners are told who took which definition.
    /// </summary>
    internal sealed class PlayerPickupPowerUpClientCommand : ICommand, IInjectableCommand
    {
        private PlayerPickupPowerUpDependency _dependency;

        [Inject]
        public PowerUpManager powerUpManager { private get; set; }

        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as PlayerPickupPowerUpDependency;
            return this;
        }

        public void Execute()
        {
            powerUpManager.UnregisterPowerUp(_dependency.instanceId);

            var def = powerUpManager.GetDefinition(_dependency.definitionId);
            if (def == null)
            {
                Console.LogError(string.Format("Power up picked up with unknown definition: ID {0}", _dependency.definitionId));
                return;
            }
            powerUpManager.InvokePowerUpPickedUp(_dependency.pickingPlayer, def, _dependency.expiresAt);
        }
    }
}
