using System.Collections.Generic;

/// <summary>
/// A page of the league table around the local player: the rank of the first entry, the
/// player's own rank, the names and scores best first, and the scores that bound the league.
/// </summary>
internal sealed class LeaderboardPlayerIndexServiceAnswer
{
	public uint thisLeagueTier;
	public uint rankFirstPlayerInList;
	public uint playerRankInRange;
	public uint nextLeagueLowestScore;
	public uint prevLeagueHighestScore;
	public List<string> playerNames;
	public List<uint> playerScores;
}
