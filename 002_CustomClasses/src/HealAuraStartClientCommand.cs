/*
 * Starts a heal aura on the client from a HealAuraStartDependency. The healing rate is set only
 * when the aura belongs to the local player. The aura then starts for its owner with the given
 * radius and expiry, and any exception from StartAura is logged with the player id rather than
 * rethrown.
 */
using System;
using UnityEngine;
using Svelto.Command;
using Svelto.IoC;

using CustomClasses;

internal class HealAuraStartClientCommand : ICommand, IInjectableCommand
{
	protected HealAuraStartDependency	_dependency;
	
	[Inject(true)]
	internal PlayerTeamsContainer teamsContainer	{ get; set; }
	
	[Inject(true)]
	internal HealAuraManager healAuraManager	{ get; set; }

	public ICommand Inject<T>(T dependency)
	{
		_dependency = dependency as HealAuraStartDependency;
		return this;
	}
	
	public void Execute()
	{
		// set HPS if local player
		if (_dependency.playerId == teamsContainer.localPlayerId)
			healAuraManager.SetHPS(_dependency.healthPerSecond);
		
		try
		{
			healAuraManager.StartAura(_dependency.playerId, _dependency.radius, _dependency.expiresAt);
		}
		catch (Exception e)
		{
			Utility.Console.LogError(new Exception(string.Format("Error while starting heal aura on player {0}.", _dependency.playerId), e));
		}
    }
}
