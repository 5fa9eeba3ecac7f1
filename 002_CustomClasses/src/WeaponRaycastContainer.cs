using System.Collections.Generic;

/// <summary>
/// The WeaponRaycast of each player's machines, by player id and machine id.
/// </summary>
internal sealed class WeaponRaycastContainer
{
	readonly Dictionary<int, WeaponRaycast> _raycasts = new Dictionary<int, WeaponRaycast>();
	readonly Dictionary<int, List<int>> _keysPerPlayer = new Dictionary<int, List<int>>();

	public void RegisterWeaponRaycast(int playerId, int machineId, WeaponRaycast weaponRaycast)
	{
		int key = LookupKey.GetCombinedKeyPlayer(playerId, machineId);
		_raycasts[key] = weaponRaycast;

		List<int> keys;
		if (!_keysPerPlayer.TryGetValue(playerId, out keys))
		{
			keys = new List<int>();
			_keysPerPlayer.Add(playerId, keys);
		}
		if (!keys.Contains(key))
			keys.Add(key);
	}

	public void UnregisterWeaponRaycast(int playerId)
	{
		List<int> keys;
		if (!_keysPerPlayer.TryGetValue(playerId, out keys))
			return;

		for (int i = 0; i < keys.Count; i++)
			_raycasts.Remove(keys[i]);
		_keysPerPlayer.Remove(playerId);
	}

	public WeaponRaycast GetWeaponRaycast(int playerId)
	{
		return GetWeaponRaycast(playerId, 0);
	}

	public WeaponRaycast GetWeaponRaycast(int playerId, int machineId)
	{
		return GetWeaponRaycastLookupKey(LookupKey.GetCombinedKeyPlayer(playerId, machineId));
	}

	public WeaponRaycast GetWeaponRaycastLookupKey(int lookupKey)
	{
		WeaponRaycast weaponRaycast;
		_raycasts.TryGetValue(lookupKey, out weaponRaycast);
		return weaponRaycast;
	}
}
