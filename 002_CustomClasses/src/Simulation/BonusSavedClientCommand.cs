using Svelto.Command;
using Svelto.IoC;

namespace Simulation
{
    /// <summary>
    /// The server has stored this player's bonus points; the bonus manager stops waiting for it.
    /// </summary>
    internal sealed class BonusSavedClientCommand : ICommand
    {
        [Inject(true)]
        internal BonusManager bonusManager { private get; set; }

        public void Execute()
        {
            bonusManager.BonusesSaved();
        }
    }
}
