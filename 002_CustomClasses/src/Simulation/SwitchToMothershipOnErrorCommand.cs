/*
 * Command for a connection failure: it reports the error to the bonus manager first, then starts
 * the task that switches back to the mothership.
 */
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
	internal sealed class SwitchToMothershipOnErrorCommand : ICommand
	{
		[Inject(UserRegistrationForInjection = true)]
		public BonusManager bonusManager
		{
			private get;
			set;
		}

		[Inject(UserRegistrationForInjection = true)]
		public WorldSwitching worldSwitching
		{
			private get;
			set;
		}

		public void Execute()
		{
			bonusManager.ConnectionError();
			TaskRunner.Instance.Run(worldSwitching.SwitchToMothership(true));
		}
	}
}
