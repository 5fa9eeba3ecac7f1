using Svelto.Command;
using Svelto.IoC;

namespace Simulation
{
    /// <summary>
    /// Opens the quit confirmation dialog; the dialog itself carries out the exit on Confirm.
    /// </summary>
    internal sealed class ConfirmExitPlanetCommand : ICommand
    {
        [Inject(true)]
        internal IGameObjectFactory gameObjectFactory { private get; set; }

        public void Execute()
        {
            gameObjectFactory.Build("ExitPlanetDialog");
        }
    }
}
