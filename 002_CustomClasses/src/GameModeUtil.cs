/// <summary>
/// Groups the game modes into the styles the battle code branches on.
/// </summary>
public static class GameModeUtil
{
	public static bool IsBattleArenaStyle(GameModeType gameModeType)
	{
		return gameModeType == GameModeType.Normal
			|| gameModeType == GameModeType.MatchMode
			|| gameModeType == GameModeType.CTF
			|| gameModeType == GameModeType.CircleOfDeath;
	}

	public static bool IsClassicStyle(GameModeType gameModeType)
	{
		return gameModeType == GameModeType.ClassicMode
			|| gameModeType == GameModeType.Boss
			|| gameModeType == GameModeType.MegaBoss;
	}

	public static bool IsDeathmatchStyle(GameModeType gameModeType)
	{
		return IsTeamDeathmatchStyle(gameModeType);
	}

	public static bool IsTeamDeathmatchStyle(GameModeType gameModeType)
	{
		return gameModeType == GameModeType.TDM;
	}

	public static bool HasRespawns(GameModeType gameModeType)
	{
		return IsBattleArenaStyle(gameModeType) || IsDeathmatchStyle(gameModeType);
	}

	public static bool HasOverclocking(GameModeType gameModeType)
	{
		return HasRespawns(gameModeType);
	}

	public static bool HasTeamBases(GameModeType gameModeType)
	{
		return IsClassicStyle(gameModeType);
	}

	public static bool HasTeamChat(GameModeType gameModeType)
	{
		return gameModeType != GameModeType.Boss && gameModeType != GameModeType.MegaBoss;
	}
}
