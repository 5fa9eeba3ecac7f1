using Simulation;

/// <summary>
/// While the server says the local player's base is threatened, adds up the damage the local
/// player deals to enemy robots (per enemy, per robot) and reports it for the defend-the-base bonus
/// every FLUSH_INTERVAL seconds.
/// </summary>
internal sealed class DefendTheBaseBonusManager : DamageBonusManager
{
	bool _isBaseThreatened;

	public void EnteredThreateningBaseArea()
	{
		_isBaseThreatened = true;
	}

	public void ExitedThreateningBaseArea()
	{
		_isBaseThreatened = false;
	}

	protected override NetworkEvents.NetworkEvent bonusEvent => NetworkEvents.NetworkEvent.DefendTheBaseBonusRequest;

	protected override bool CountsForBonus(int shooterId, int hitPlayerId)
	{
		return _isBaseThreatened && playerTeamsContainer.IsMe(shooterId, TargetType.Player) && !playerTeamsContainer.IsOnMyTeam(TargetType.Player, hitPlayerId);
	}
}
