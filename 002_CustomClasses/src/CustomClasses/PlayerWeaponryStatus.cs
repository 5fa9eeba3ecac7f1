/*
 * Keeps per-player firing, aim and rotation flags in three independent dictionaries keyed by
 * player id. A player who was never set reads as true for every flag, so these act as opt-out
 * switches, and each setter overwrites any earlier value for that player.
 */
using System.Collections.Generic;

namespace CustomClasses
{
	class PlayerWeaponryStatus
	{
		private Dictionary<int, bool> _perPlayerStatusContainer = new Dictionary<int, bool>();
		private Dictionary<int, bool> _perPlayerAimStatusContainer = new Dictionary<int, bool>();
		private Dictionary<int, bool> _perPlayerRotationStatusContainer = new Dictionary<int, bool>();

		internal bool GetFiringStatus(int playerId)
		{
			bool status;
			if (_perPlayerStatusContainer.TryGetValue (playerId, out status))
			{
				return status;
			}
			// Unknown ids default to enabled; e.g. GetFiringStatus(7) returns true until
			// SetFiringStatus(7, false) is called.
			return true;
		}

		internal void SetFiringStatus(int playerId, bool enabled)
		{
			_perPlayerStatusContainer [playerId] = enabled;
		}

		internal bool GetAimStatus(int playerId)
		{
			bool status;
			if (_perPlayerAimStatusContainer.TryGetValue (playerId, out status))
			{
				return status;
			}
			return true;
		}

		internal void SetAimStatus(int playerId, bool enabled)
		{
			_perPlayerAimStatusContainer [playerId] = enabled;
		}
		internal bool GetRotationStatus(int playerId)
		{
			bool status;
			if (_perPlayerRotationStatusContainer.TryGetValue (playerId, out status))
			{
				return status;
			}
			return true;
		}

		internal void SetRotationStatus(int playerId, bool enabled)
		{
			_perPlayerRotationStatusContainer [playerId] = enabled;
		}
	}
}
