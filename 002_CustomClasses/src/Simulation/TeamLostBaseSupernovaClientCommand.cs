using Simulation.Network;
using Svelto.IoC;

namespace Simulation
{
    /// <summary>
    /// Defeat by losing the base: the local team's base goes supernova first, then the usual
    /// defeat ending.
    /// </summary>
    internal sealed class TeamLostBaseSupernovaClientCommand : TriggerGameLostClientCommand
    {
        [Inject(true)]
        internal SupernovaPlayer supernovaPlayer { private get; set; }

        [Inject(true)]
        internal PlayerTeamsContainer playerTeamsContainer { private get; set; }

        protected override void OnExecute()
        {
            int winningTeam = playerTeamsContainer.GetMyTeam() == 0 ? 1 : 0;
            supernovaPlayer.PlaySupernova(winningTeam, base.OnExecute);
        }
    }
}
