using System.Collections.Generic;
using Simulation;

/// <summary>
/// Adds up the damage the local player deals to enemies that hit one of the player's team-mates in
/// the last PROTECTION_WINDOW seconds (per enemy, per robot), and reports it for the
/// protect-a-team-mate bonus every FLUSH_INTERVAL seconds, in the same layout as the
/// defend-the-base report.
/// </summary>
internal sealed class ProtectTeamMateBonusManager : DamageBonusManager
{
	const float PROTECTION_WINDOW = 5f;

	readonly Dictionary<int, float> _lastHitOnTeamMate = new Dictionary<int, float>();

	protected override NetworkEvents.NetworkEvent bonusEvent => NetworkEvents.NetworkEvent.ProtectTeamMateBonusRequest;

	protected override bool CountsForBonus(int shooterId, int hitPlayerId)
	{
		bool shooterIsEnemy = !playerTeamsContainer.IsOnMyTeam(TargetType.Player, shooterId);
		bool hitIsTeamMate = playerTeamsContainer.IsOnMyTeam(TargetType.Player, hitPlayerId) && !playerTeamsContainer.IsMe(hitPlayerId, TargetType.Player);
		if (shooterIsEnemy && hitIsTeamMate)
		{
			_lastHitOnTeamMate[shooterId] = TimeC.timeSinceLevelLoad;
			return false;
		}

		float lastHit;
		return playerTeamsContainer.IsMe(shooterId, TargetType.Player) && _lastHitOnTeamMate.TryGetValue(hitPlayerId, out lastHit)
			&& TimeC.timeSinceLevelLoad - lastHit <= PROTECTION_WINDOW;
	}
}
