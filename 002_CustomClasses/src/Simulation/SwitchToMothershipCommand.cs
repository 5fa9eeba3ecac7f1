/*
 * Command that runs the world switch back to the mothership as a task on the shared runner,
 * passing true to SwitchToMothership.
 */
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
	internal sealed class SwitchToMothershipCommand : ICommand
	{
		[Inject(UserRegistrationForInjection = true)]
		internal WorldSwitching worldSwitching { private get; set; }

		[Inject(UserRegistrationForInjection = true)]
		internal INetworkEventManagerClient eventManagerClient { private get; set; }

		private bool _fastSwitch;

		public SwitchToMothershipCommand()
		{
			_fastSwitch = false;
		}

		public SwitchToMothershipCommand(bool fastSwitch)
		{
			_fastSwitch = fastSwitch;
		}

		/// <summary>
		/// Returns before the switch finishes, because the switch runs as a task.
		/// </summary>
		public void Execute()
		{
			TaskRunner.Instance.Run(worldSwitching.SwitchToMothership(true));
		}
	}
}
