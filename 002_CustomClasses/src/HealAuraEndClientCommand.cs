/*
 * Ends the heal aura owned by the player in the injected PlayerIdDependency. The dependency must
 * be injected before Execute is called.
 */
using UnityEngine;
using Svelto.Command;
using Svelto.IoC;

using CustomClasses;

internal class HealAuraEndClientCommand : ICommand, IInjectableCommand
{
	protected PlayerIdDependency	_dependency;

	[Inject(true)]
	internal HealAuraManager healAuraManager { get; set; }

	public ICommand Inject<T>(T dependency)
	{
		_dependency = dependency as PlayerIdDependency;
		return this;
	}
	
	public void Execute()
	{
		healAuraManager.EndAura(_dependency.owner);
    }
}
