/// <summary>
/// The physics layers of the game (indices, for gameObject.layer and 1 << index) and the layer
/// masks built from them for ray casts and cameras.
/// </summary>
public static class GameLayers
{
	public const int DEFAULT = 0;
	public const int TRANSPARENT_FX = 1;
	public const int IGNORE_RAYCAST = 2;
	public const int TERRAIN = 8;
	public const int PROPS = 9;
	public const int MCUBES = 10;
	public const int MCOLLIDERS = 11;
	public const int LOCAL_PLAYER_CUBES = 12;
	public const int LOCAL_PLAYER_COLLIDERS = 13;
	public const int AICUBES = 14;
	public const int AICOLLIDERS = 15;
	public const int TEAM_BASE = 16;
	public const int FUSION_TOWER = 17;
	public const int FUSION_SHIELD = 18;
	public const int LOCAL_PLAYER_TRIGGER_SOURCE = 19;
	public const int LEVEL_BARRIER = 20;
	public const int BUILD_COLLISION = 21;
	public const int CUBE_EXTENTS = 22;

	public const int ENVIRONMENT = 1 << TERRAIN | 1 << PROPS;
	public const int INTERACTIVE_ENVIRONMENT = ENVIRONMENT | 1 << TEAM_BASE | 1 << FUSION_TOWER;
	public const int WHEEL_RAYCAST = INTERACTIVE_ENVIRONMENT | 1 << MCOLLIDERS | 1 << AICOLLIDERS;
	public const int SPOT = ENVIRONMENT;
	public const int SHOOTING_OTHERS_LAYER = ENVIRONMENT | 1 << MCOLLIDERS | 1 << AICOLLIDERS | 1 << TEAM_BASE | 1 << FUSION_TOWER | 1 << FUSION_SHIELD;
	public const int PROJECTOR_MUST_IGNORE = ~ENVIRONMENT;
	public const int MACHINE_SNAPSHOT = 1 << MCUBES;
}
