using System.Collections.Generic;
using Svelto.IoC;

/// <summary>
/// A base or tower that spawns mid-match is given the damage the server says it has already
/// taken, cube by cube, and cubes brought to 0 are destroyed without effects.
/// </summary>
internal sealed class ApplySyncDamage
{
	[Inject(true)]
	public DestructionManager destructionManager { private get; set; }

	public void Apply(Dictionary<Byte3, uint> damage, PreloadedMachine machine, TargetType targetType, int id)
	{
		if (damage == null || damage.Count == 0)
			return;

		DestructionGroup group = new DestructionGroup();
		group.targetType = targetType;
		group.RB = machine.rbData[0].rigidBody;

		foreach (KeyValuePair<Byte3, uint> pair in damage)
		{
			MachineCell cell = machine.machineMap.GetCellAt(pair.Key);
			if (cell == null || cell.info == null || cell.info.isDestroyed)
				continue;

			InstantiatedCube cube = cell.info;
			int health = System.Math.Max(0, cube.health - (int)pair.Value);
			cube.lastDamageApplied = cube.health - health;
			cube.health = health;
			group.cubes[cube] = health;
		}

		Dictionary<int, DestructionGroup> groups = new Dictionary<int, DestructionGroup>();
		groups.Add(id, group);
		destructionManager.PerformDestruction(groups, -1, Byte3.zero, targetType, false);
	}
}
