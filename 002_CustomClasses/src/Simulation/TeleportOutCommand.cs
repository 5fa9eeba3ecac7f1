/*
 * Command that self-destructs the player's machine through the alignment rectifier, then builds
 * and runs the switch-to-mothership command straight away.
 */
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
	internal sealed class TeleportOutCommand : ICommand
	{
		[Inject(UserRegistrationForInjection=true)] 
		public ICommandFactory commandFactory { private get; set; }

		[Inject(UserRegistrationForInjection = true)]
		public PlayerTeamsContainer playerTeamsContainer { private get; set; }
		
		[Inject(UserRegistrationForInjection = true)]
		public AlignmentRectifierEngine alignmentRectifier
		{
			private get;
			set;
		}
		
		public void Execute()
		{
			alignmentRectifier.SelfDestruct();
			
			// Built through the factory so its injected dependencies are filled before Execute
			// runs.
			var toHubCmd = commandFactory.Build<SwitchToMothershipCommand>();
			toHubCmd.Execute();
		}
	}
}
