using System.Collections.Generic;

/// <summary>
/// The size of one grid cell for each kind of machine: robots use the smallest cells, team bases
/// and fusion towers are built from larger ones.
/// </summary>
public static class MachineScale
{
	public sealed class MachineScaleData
	{
		/// <summary>
		/// World size of one grid cell.
		/// </summary>
		public readonly float levelScale;
		public readonly float halfCell;

		public MachineScaleData(float levelScale)
		{
			this.levelScale = levelScale;
			halfCell = levelScale * 0.5f;
		}
	}

	public static readonly MachineScaleData PlayerData = new MachineScaleData(0.2f);
	public static readonly MachineScaleData TeamBaseData = new MachineScaleData(0.6f);
	public static readonly MachineScaleData FusionTowerData = new MachineScaleData(0.4f);

	public static readonly Dictionary<TargetType, MachineScaleData> Scales = new Dictionary<TargetType, MachineScaleData>
	{
		{ TargetType.Player, PlayerData },
		{ TargetType.TeamBase, TeamBaseData },
		{ TargetType.FusionTower, FusionTowerData },
	};

	/// <summary>
	/// Types that are not built from cubes get the robot scale.
	/// </summary>
	public static MachineScaleData Get(TargetType type)
	{
		MachineScaleData data;
		return Scales.TryGetValue(type, out data) ? data : PlayerData;
	}
}
