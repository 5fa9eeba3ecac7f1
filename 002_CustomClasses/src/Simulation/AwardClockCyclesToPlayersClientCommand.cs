using Svelto.Command;
using Svelto.IoC;

namespace Simulation
{
    /// <summary>
    /// The server's clock-cycle totals for a list of players, applied one player at a time.
    /// </summary>
    internal sealed class AwardClockCyclesToPlayersClientCommand : ICommand, IInjectableCommand
    {
        [Inject(true)]
        public OverclockerAdvancementManager overclockerAdvancementManager { private get; set; }

        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as AwardedClockCyclesPerPlayerListDependency;
            return this;
        }

        public void Execute()
        {
            for (int i = 0; i < _dependency.awardedPlayers.Count; i++)
                overclockerAdvancementManager.AwardedClockCyclesConfirmed(_dependency.awardedPlayers[i], _dependency.clockCyclesPerPlayer[i]);
        }

        private AwardedClockCyclesPerPlayerListDependency _dependency;
    }
}
