using Svelto.IoC;
using UnityEngine;

/// <summary>
/// Plays the alignment rectifier's sound on another player's robot when the server says that robot
/// is being turned upright; the local robot's rectifier plays its own.
/// </summary>
internal sealed class RemoteAlignmentRectifierManager
{
	const string RECTIFIER_SOUND = "AlignmentRectifier";

	[Inject(true)] internal PlayerTeamsContainer playerTeamsContainer { private get; set; }
	[Inject(true)] internal RigidbodyDataContainer rigidbodyDataContainer { private get; set; }

	public void StartAlignmentEffect(int playerId)
	{
		if (playerTeamsContainer.IsMe(playerId, TargetType.Player))
			return;

		Rigidbody rb = rigidbodyDataContainer.GetRigidBodyData(TargetType.Player, playerId);
		if (rb != null)
			Fabric.EventManager.Instance.PostEvent(RECTIFIER_SOUND, Fabric.EventAction.PlaySound, null, rb.gameObject);
	}
}
