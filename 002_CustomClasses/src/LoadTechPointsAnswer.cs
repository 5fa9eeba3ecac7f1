using System.Collections.Generic;

/// <summary>
/// The player's tech points per tier, and what upgrading tech points to uber tech points costs in
/// galaxy cash.
/// </summary>
internal sealed class LoadTechPointsAnswer
{
	public Dictionary<uint, uint> tpBalance;
	public uint uberTpGCCost;
}
