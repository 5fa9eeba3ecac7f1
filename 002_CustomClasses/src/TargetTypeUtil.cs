/// <summary>
/// Groupings of target types used when choosing hit effects.
/// </summary>
public static class TargetTypeUtil
{
	public static bool IsDestructible(TargetType type)
	{
		return LayerToTargetType.IsTargetDestructible(type);
	}

	public static bool IsDestructibleStructure(TargetType type)
	{
		return type == TargetType.TeamBase || type == TargetType.FusionTower;
	}

	public static bool IsEnvironment(TargetType type)
	{
		return type == TargetType.Environment;
	}

	/// <summary>
	/// Hits on these are shown with a delay, like the travel time of a shot, when far away.
	/// </summary>
	public static bool DelaysInternalInstantImpact(TargetType type)
	{
		return type == TargetType.Environment || type == TargetType.FusionShield;
	}
}
