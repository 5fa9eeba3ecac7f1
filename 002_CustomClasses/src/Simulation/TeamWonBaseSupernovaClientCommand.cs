using Simulation.Network;
using Svelto.IoC;

namespace Simulation
{
    /// <summary>
    /// Victory by destroying the enemy base: the enemy base's supernova plays first, then the
    /// usual victory ending.
    /// </summary>
    internal sealed class TeamWonBaseSupernovaClientCommand : TriggerGameWonClientCommand
    {
        [Inject(true)]
        internal SupernovaPlayer supernovaPlayer { private get; set; }

        [Inject(true)]
        internal PlayerTeamsContainer playerTeamsContainer { private get; set; }

        protected override void OnExecute()
        {
            supernovaPlayer.PlaySupernova(playerTeamsContainer.GetMyTeam(), base.OnExecute);
        }
    }
}
