using UnityEngine;

/// <summary>
/// These are extra conditions the map will be built with. This flag is needed because graphics are inactive when saved on build.
/// This component however will become inactive after checking for conditions.s
/// Only add the components to the prefabs so that when instantiating unneeded objects will never be active.
/// </summary>
internal class MapAdditionConditions : MonoBehaviour
{
	public string conditions;
	
	public bool IsAllowed()
	{
		// This is a substring match. Any conditions text containing "halloween" passes only in a
		// Halloween battle; all other text passes.
		if (conditions.Contains("halloween") && !LobbyClientUnity.isHalloweenBattle)
			return false;
		
		return true;
	}
	
	public override string ToString()
	{
		if (string.IsNullOrEmpty(conditions))
			return GetType().Name + " - no conditions present";

		return GetType().Name + ": " + conditions;
	}
}
