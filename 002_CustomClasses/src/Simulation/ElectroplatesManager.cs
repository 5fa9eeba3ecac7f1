/*
 * Tracks electroplates for each player and machine, and routes incoming damage through them.
 * Plates are registered and removed using the owner id, the machine id and the grid position of
 * the plate's cube. Once dependencies are injected, the manager listens to the damage propagator.
 * Before damage reaches a player, any plate on the hit cube of that player's active machine is
 * given the chance to absorb it. NotifyShieldUpdated passes shield changes on to subscribers and
 * logs any exception they throw.
 */
using System;
using System.Collections.Generic;
using CustomClasses.Simulation;
using Svelto.Context;
using Svelto.IoC;

namespace Simulation
{
	sealed class ElectroplatesManager : IWaitForFrameworkDestruction, IInitialize
	{
		[Inject(optional = true)]
		internal ICubeDamagePropagator	cubeDamagePropagator	{ private get; set; }
		[Inject(optional = true)]
		internal MachinesContainer		machineContainer		{ private get; set; }

		/// <summary>
		/// Maps owner id to an array indexed by machine id, and each array slot to plates keyed by
		/// cube grid position. Each slot's dictionary is created only when the first plate is added
		/// for that machine, so slots can be null.
		/// </summary>
		Dictionary<int, Dictionary<Byte3, InternalElectroplate>[]> electroplatesMaps;

		internal event Action<int, int> onPlayerElectroplateShieldUpdated;

		public void OnFrameworkDestroyed()
		{
			cubeDamagePropagator.BeforeApplyDamageToPlayer -= HandleBeforeApplyDamage;

			electroplatesMaps.Clear();
		}	

		public void OnDependenciesInjected()
		{
			electroplatesMaps = new Dictionary<int, Dictionary<Byte3, InternalElectroplate>[]>();
			cubeDamagePropagator.BeforeApplyDamageToPlayer += HandleBeforeApplyDamage;
		}

		internal void NotifyShieldUpdated(int ownerId, int machineId)
		{
			try
			{
				if (onPlayerElectroplateShieldUpdated != null)
					onPlayerElectroplateShieldUpdated(ownerId, machineId);
			} catch (Exception ex) {
				Utility.Console.LogError(ex);
			}
		}

		public void AddElectroplate(int ownerId, int machineId, InternalElectroplate electroplate)
		{
			if (!electroplatesMaps.ContainsKey(ownerId))
				electroplatesMaps.Add(ownerId, new Dictionary<Byte3, InternalElectroplate>[MachinesContainer.GetMachineCount(TargetType.Player, ownerId)]);

			if (electroplatesMaps[ownerId][machineId] == null)
				electroplatesMaps[ownerId][machineId] = new Dictionary<Byte3, InternalElectroplate>();

			// Dictionary.Add throws if a plate is already registered at the same grid position on
			// this machine.
			electroplatesMaps[ownerId][machineId].Add(electroplate.cube.gridPos, electroplate);
		}

		public void RemoveElectroplate(int ownerId, int machineId, InternalElectroplate electroplate)
		{
			Dictionary<Byte3, InternalElectroplate>[] platesMaps;
			if (electroplatesMaps.TryGetValue(ownerId, out platesMaps))
				platesMaps[machineId].Remove(electroplate.cube.gridPos);
		}

		void HandleBeforeApplyDamage(int ownerId, InstantiatedCube cube, ShieldDamageDependency dependency)
		{
			Dictionary<Byte3, InternalElectroplate>[] platesMaps;
			if (electroplatesMaps.TryGetValue(ownerId, out platesMaps))
			{
				// Only plates on the active machine are consulted, so plates on the owner's other
				// machines never absorb damage.
				int machineId = machineContainer.GetActiveMachineId(TargetType.Player, ownerId);
				var platesDict = platesMaps[machineId];
				if (platesDict != null)
				{
					InternalElectroplate plate;
					if (platesDict.TryGetValue(cube.gridPos, out plate))
					{
						plate.PerformDamageAbsorption(cube, dependency);
					}
				}
			}

		}
	}
}
