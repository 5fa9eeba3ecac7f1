/*
 * Gives the local player a healer whose shield collider is either a zero-centred one of radius
 * float.MaxValue or one of radius -1. The second is chosen while the local player is dead or was
 * attacked less than 2 time units ago.
 */
using Framework.ES;
using UnityEngine;

namespace Simulation {
	class HealerTeam250 : IHealer, IComponent {
		PlayerAttackedTimeContainer _playerAttackedTimeContainer;
		LivePlayersContainer _livePlayersContainer;
		PlayerTeamsContainer _playerTeamsContainer;

		FusionShieldCollider col = new FusionShieldCollider(UnityEngine.Vector3.zero, float.MaxValue);
		FusionShieldCollider colNone = new FusionShieldCollider(UnityEngine.Vector3.zero, -1);

		public HealerTeam250(PlayerAttackedTimeContainer playerAttackedTimeContainer, LivePlayersContainer livePlayersContainer, PlayerTeamsContainer playerTeamsContainer) {
			_playerAttackedTimeContainer = playerAttackedTimeContainer;
			_livePlayersContainer = livePlayersContainer;
			_playerTeamsContainer = playerTeamsContainer;
		}

		public FusionShieldCollider GetCylinder() {
			// && binds tighter than ||, so a null attacked-time container skips only the attack
			// check; an attack 1.5 units ago returns colNone.
			if (_playerAttackedTimeContainer != null && _playerAttackedTimeContainer.GetTimePassedSinceLocalPlayerWasAttacked() < 2 || _livePlayersContainer.IsPlayerDead(TargetType.Player, _playerTeamsContainer.localPlayerId)) {
				return colNone;
			} else {
				return col;
			}
		}
		/// <summary>
		/// Position is fixed at the origin, no spheres are offered and the healer always reports
		/// active.
		/// </summary>
		public Vector3 GetPosition() { return Vector3.zero; }
		public FusionShieldCollider[] GetSpheres() { return null; }
		public bool IsActive() { return true; }
	}
}
