/*
 * Switches to the mothership when the local player's machine is destroyed: it subscribes to the
 * destruction reporter after injection, unsubscribes on framework teardown, and on each report
 * builds a fresh command from the factory and runs it.
 */
using System;
using Simulation;
using Svelto.Command;
using Svelto.Context;
using Svelto.IoC;

internal sealed class SwitchToMothershipOnMyMachineDestroyed : IWaitForFrameworkDestruction, IInitialize
{
	public void OnDependenciesInjected()
	{
		DestructionReporter destructionReporter = this.destructionReporter;
		destructionReporter.OnMachineDestroyed += this.OnMachineDestroyed;
	}

	public void OnFrameworkDestroyed()
	{
		DestructionReporter destructionReporter = this.destructionReporter;
		destructionReporter.OnMachineDestroyed -= this.OnMachineDestroyed;
	}

	[Inject(true)]
	internal DestructionReporter destructionReporter { private get; set; }

	private void OnMachineDestroyed(int owner)
	{
		// Reports for machines owned by anyone else fall through and do nothing.
		if (this.playerTeamsContainer.IsMe(owner, TargetType.Player))
		{
			SwitchToMothershipCommand workToBeDone = this.commandFactory.Build<SwitchToMothershipCommand>();
			workToBeDone.Execute();
			return;
		}
	}

	[Inject(true)]
	internal PlayerTeamsContainer playerTeamsContainer { private get; set; }

	[Inject(true)]
	internal ICommandFactory commandFactory { private get; set; }

	private event Action<int> _onSpectatorModeActivate;
}
