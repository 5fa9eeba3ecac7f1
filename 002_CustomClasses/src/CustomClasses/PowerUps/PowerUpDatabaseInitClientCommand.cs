/*
 * Takes the decoded database through Inject and, on Execute, registers every definition with the
 * injected PowerUpManager. It then sets the database flag, which releases spawn commands waiting
 * in SpawnPowerUpClientCommand.
 */
using Svelto.IoC;
using Svelto.Command;
using Utility;

namespace CustomClasses.PowerUps
{
    internal sealed class PowerUpDatabaseInitClientCommand : ICommand, IInjectableCommand
    {
        private PowerUpDatabaseDependency _dependency;

        [Inject]
        public PowerUpManager powerUpManager { private get; set; }

        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as PowerUpDatabaseDependency;
            // Returning this lets the caller chain Inject and Execute.
            return this;
        }

        public void Execute()
        {
            Console.SystemLog(string.Format("Received power up database with {0} definitions", _dependency.definitions.Length));
            
            foreach (var def in _dependency.definitions)
            {
                // A definition that throws is logged and skipped, so the rest still register and
                // the database is still marked initialized.
                try
                {
                    powerUpManager.RegisterDefinition(def);
                }
                catch (System.Exception e)
                {
                    Console.LogError(e);
                }
            }

            powerUpManager.MarkDatabaseInitialized();
        }
    }
}
