/*
 * Client command that applies a server confirmation of awarded clock cycles. Inject stores the
 * confirmation dependency, then Execute hands its player id and confirmed cycle count to the
 * overclocker advancement manager.
 */
using Svelto.Command;
using Svelto.IoC;

namespace Simulation
{
    internal sealed class ClockCyclesBonusConfirmedCommand : ICommand, IInjectableCommand
    {
        [Inject(true)]
        public OverclockerAdvancementManager overclockerAdvancementManager { private get; set; }

        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as AwardedClockCyclesConfirmedDependency;
            return this;
        }

        public void Execute()
        {
            // currentClockCycles is the new total computed by the sender, not an increment to add.
            overclockerAdvancementManager.AwardedClockCyclesConfirmed(_dependency.awardedPlayerId, _dependency.currentClockCycles);
        }

        private AwardedClockCyclesConfirmedDependency _dependency;
    }
}
