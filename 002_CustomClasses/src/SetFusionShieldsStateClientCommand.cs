/*
 * Command that passes the injected shield-state dependency's enabled flag to the fusion shields
 * observer. Inject must supply a FusionShieldStateDependency before Execute is called.
 */
using Simulation;
using Svelto.Command;
using Svelto.IoC;

internal sealed class SetFusionShieldsStateClientCommand : ICommand, IInjectableCommand
{
	[Inject]
	internal FusionShieldsObserver shieldsObserver { private get; set; }
	FusionShieldStateDependency _dependency;

	public ICommand Inject<T>(T dependency)
	{
		_dependency = dependency as FusionShieldStateDependency;
		return this;
	}

	public void Execute()
	{
		shieldsObserver.ShieldsEnabled(_dependency.enabled);
	}
}
