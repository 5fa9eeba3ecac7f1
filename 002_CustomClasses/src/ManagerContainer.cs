/*
 * Groups manager objects by player id so that all of a player's managers can be torn down
 * together. RegisterManager appends to the player's list, creating it on first use, and passes
 * player and machine ids to managers implementing IAssignOwner. UnregisterAllManagers removes each
 * manager from the injected ticker's loops, optionally disposes its references, and drops the
 * list.
 */
using CustomClasses;
using System;
using System.Collections.Generic;
using Utility;

sealed class ManagerContainer
{
	[Svelto.IoC.Inject(true)] Framework.Tick.ITicker ticker { get; set; }

	Dictionary<int, List<object>> _managersPerPlayers = new Dictionary<int, List<object>>();

	public void RegisterManager<T>(int player, int machineId, T manager) where T : class
	{
		DesignByContract.Check.Require(manager != null, "Tried to add null manager");

		List<object> players;
		if (!_managersPerPlayers.TryGetValue(player, out players))
		{
			players = new List<object>();
			_managersPerPlayers[player] = players;
		}

		players.Add(manager);

		// Errors from SetOwner are only logged; the manager stays registered.
		if (manager is IAssignOwner)
		{
			try
			{
				IAssignOwner ato = manager as IAssignOwner;
				ato.SetOwner(player, machineId);
			}
			catch (Exception ex)
			{
				Utility.Console.LogError(ex);
			}
		}
	}

	/// <summary>
	/// Removes one occurrence. An unknown player or manager is ignored, and the ticker is left
	/// untouched.
	/// </summary>
	public void UnregisterManager<T>(int player, T manager) where T : class
	{
		DesignByContract.Check.Require(manager != null, "Tried to remove null manager");

		List<object> players;
		if (_managersPerPlayers.TryGetValue(player, out players))
		{
			players.Remove(manager);
		}
	}

	public void UnregisterAllManagers(int player, bool disposeReferences = true)
	{
		List<object> players;
		if (_managersPerPlayers.TryGetValue(player, out players))
		{
			foreach (var manager in players)
			{
				if (manager != null)
				{
					// Each manager is guarded separately, so one failure does not stop the others
					// from being cleaned up.
					try
					{
						var tickable = manager as Framework.Tick.ITickable;
						var lateTickable = manager as Framework.Tick.ILateTickable;
						var physicallyTickable = manager as Framework.Tick.IPhysicallyTickable;

						if (tickable != null)
						{
							ticker.Remove(tickable);
							ticker.RemovePriority(tickable);
						}
						if (lateTickable != null)
						{
							ticker.RemoveLate(lateTickable);
						}
						if (physicallyTickable != null)
						{
							ticker.RemovePhysical(physicallyTickable);
						}

						if (disposeReferences)
						{
							ReferenceDisposal.DisposeReferences(manager);
						}
					}
					catch (Exception ex)
					{
						Utility.Console.LogError(ex);
					}
				}
			}

			_managersPerPlayers.Remove(player);
		}
	}
}
