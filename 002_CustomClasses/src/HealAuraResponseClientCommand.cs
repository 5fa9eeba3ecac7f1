/*
 * Applies one received heal aura tick on the client. For each player with at least one healed
 * cube, it parses the cubes into destruction groups and applies them through the healing manager
 * as healing from the healer. On some ticks it also plays the repair particle. The dependency must
 * be injected before Execute is called.
 */
using System.Collections.Generic;
using Svelto.Command;
using Svelto.IoC;

using CustomClasses;
using CustomClasses.ReadWrite;
using Simulation;

internal class HealAuraResponseClientCommand : ICommand, IInjectableCommand
{
	protected HealAuraHealingDependency	_dependency;
	
	[Inject(true)]
	internal HealAuraManager healAuraManager { get; set; }
	
	[Inject(true)]
	internal HealingManager healingManager { get; set; }

	[Inject(true)]
	internal HitCubesParser cubeParser { get; set; }

	public ICommand	Inject<T>(T dependency)
	{
		_dependency = dependency as HealAuraHealingDependency;
		return this;
	}
	
	public void Execute()
	{
		if (_dependency.healedCubesPerPlayer.Count > 0)
		{
			// foreach targetted player who got healed cubes
            foreach (var kvp in _dependency.healedCubesPerPlayer)
			{
				List<HitCubeInfo> cubes = kvp.Value;

				if (cubes.Count > 0)
				{
					// The particle plays only when the tick and the target id match modulo 3. For
					// example, tick 7 and target 4 both give 1, so each target shows the effect
					// about one tick in three.
					int targetId = kvp.Key;
					// A fresh dictionary is created for each target, so ParseHealedData never
					// mixes groups from different players.
					Dictionary<int, DestructionGroup> updatedCubes = new Dictionary<int, DestructionGroup>();

					// parse healing data
					cubeParser.ParseHealedData(updatedCubes, targetId, cubes);

					// sync healthbars
					healingManager.PerformHealing(updatedCubes, _dependency.healerId, TargetType.Player);

					// sync particle effects
					if (_dependency.tick % 3 == targetId % 3)
						healAuraManager.PlayRepairBotParticle(_dependency.healerId, targetId);
				}
            }
        }
	}
}
