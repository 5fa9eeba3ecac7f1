using System.Collections.Generic;

/// <summary>
/// The scores of the friends asked about, in the order asked, then the local player's own
/// score last.
/// </summary>
internal sealed class LeaderboardFriendScoresServiceAnswer
{
	public uint tier;
	public List<uint> playerScores;
}
