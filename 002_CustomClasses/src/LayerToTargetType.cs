/// <summary>
/// What kind of target sits on each physics layer.
/// </summary>
public static class LayerToTargetType
{
	public static readonly TargetType[] Types = BuildTypes();

	/// <summary>
	/// Robots, team bases and fusion towers are built from cubes that can be destroyed.
	/// </summary>
	public static bool IsTargetDestructible(TargetType type)
	{
		return type == TargetType.Player || type == TargetType.TeamBase || type == TargetType.FusionTower;
	}

	static TargetType[] BuildTypes()
	{
		TargetType[] types = new TargetType[32];
		for (int i = 0; i < types.Length; i++)
			types[i] = TargetType.Nothing;

		types[GameLayers.TERRAIN] = TargetType.Environment;
		types[GameLayers.PROPS] = TargetType.Environment;
		types[GameLayers.LEVEL_BARRIER] = TargetType.Environment;
		types[GameLayers.MCUBES] = TargetType.Player;
		types[GameLayers.MCOLLIDERS] = TargetType.Player;
		types[GameLayers.LOCAL_PLAYER_CUBES] = TargetType.Player;
		types[GameLayers.LOCAL_PLAYER_COLLIDERS] = TargetType.Player;
		types[GameLayers.AICUBES] = TargetType.Player;
		types[GameLayers.AICOLLIDERS] = TargetType.Player;
		types[GameLayers.TEAM_BASE] = TargetType.TeamBase;
		types[GameLayers.FUSION_TOWER] = TargetType.FusionTower;
		types[GameLayers.FUSION_SHIELD] = TargetType.FusionShield;
		return types;
	}
}
