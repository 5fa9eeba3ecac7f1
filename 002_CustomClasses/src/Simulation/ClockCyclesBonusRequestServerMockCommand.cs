/*
 * Server-side mock that answers a clock cycle bonus request with the player's new total. Inject
 * stores the request, and Execute reads the player's current cycles from the overclocker
 * advancement manager and adds the award. It then sends the result only to that player as an
 * AwardedClockCyclesConfirmed event. The amount added depends on whether the awarded player is the
 * local one or practice mode counts singleplayer as team mode.
 */
using Svelto.Command;
using Svelto.IoC;

namespace Simulation
{
    internal sealed class ClockCyclesBonusRequestServerMockCommand : ICommand, IInjectableCommand
    {
        [Inject(true)]
        internal INetworkEventManagerServer networkEventManagerServer { private get; set; }

        [Inject(true)]
        internal OverclockerAdvancementManager overclockerAdvancementManager { private get; set; }

        [Inject(true)]
        internal PlayerTeamsContainer teamsContainer { private get; set; }

        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as ClockCyclesRequestDependency;
            return this;
        }

        public void Execute()
        {
            AwardedClockCyclesConfirmedDependency dependency;
            // Local player, or team practice mode: the award is added unchanged.
            if (_dependency.awardedPlayerId == teamsContainer.localPlayerId || Config.Current.PracticeMode.NewSingleplayerIsTeamMode)
            {
                // Example: current 10 and award 3 give a confirmed total of 13.
                dependency = new AwardedClockCyclesConfirmedDependency(_dependency.awardedPlayerId, overclockerAdvancementManager.GetCurrentClockCycles(_dependency.awardedPlayerId) + _dependency.awardedClockCycles);
                this.networkEventManagerServer.SendEventToPlayer(NetworkEvents.NetworkEvent.AwardedClockCyclesConfirmed, _dependency.awardedPlayerId, dependency);
            }
            else
            {
                // Other players get (award + 1) * 2; with current 10 and award 3 that is 10 + (3 +
                // 1) * 2 = 18.
                dependency = new AwardedClockCyclesConfirmedDependency(_dependency.awardedPlayerId, overclockerAdvancementManager.GetCurrentClockCycles(_dependency.awardedPlayerId) + ((_dependency.awardedClockCycles + 1) * 2));
                this.networkEventManagerServer.SendEventToPlayer(NetworkEvents.NetworkEvent.AwardedClockCyclesConfirmed, _dependency.awardedPlayerId, dependency);
            }
        }

        private ClockCyclesRequestDependency _dependency;
    }
}
