/*
 * Command that reacts to a team base reaching low health, using the owner team carried by a
 * PlayerIdDependency. For the local team it plays the ally voice line and alerts the minimap; for
 * any other team it plays the enemy line. In both cases it starts the low-health audio loop for
 * that team.
 */
using Svelto.Command;
using Svelto.IoC;
using log4net;

namespace Simulation
{
    internal sealed class TriggerLowHealthTeamBaseClientCommand : ICommand, IInjectableCommand
    {
        private PlayerIdDependency _dependency;

        [Inject(UserRegistrationForInjection = true)]
        public TeamBaseDestructionAudioTrigger teamBaseDestructionAudioTrigger { private get; set; }

        [Inject(UserRegistrationForInjection = true)]
        public PlayerTeamsContainer playerTeamsContainer { private get; set; }

        [Inject(UserRegistrationForInjection = true)]
        private MinimapPresenter minimap { get; set; }

		[Inject(UserRegistrationForInjection = true)]
		public IVOManager voManager { private get; set; }
		
        /// <summary>
        /// Inject must run before Execute; a dependency of any other type leaves _dependency null.
        /// </summary>
        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as PlayerIdDependency;
            return this;
        }

        public void Execute()
        {
            if (playerTeamsContainer.IsMyTeam(_dependency.owner))
            {
                voManager.PlayVO(AudioFabricEvent.Name(AudioFabricGameEvents.TeamBaseLowHealthVOAlly));
                minimap.OnFriendlyBaseLowHealth();
            }
            else
            {
                voManager.PlayVO(AudioFabricEvent.Name(AudioFabricGameEvents.TeamBaseLowHealthVOEnemy));
            }
            teamBaseDestructionAudioTrigger.PlayLowHealthLoop(_dependency.owner);
        }
    }
}
