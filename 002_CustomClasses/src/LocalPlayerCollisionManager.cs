/*
 * Reacts to physics collisions of the local player's machine. It averages the contact points, maps
 * the touched layer to a target type and logs the hit. When the target is a player, it finds that
 * player's id from the machine root and reports the impact to the server as a reliable
 * NetworkCollision event.
 */
using UnityEngine;
using Svelto.IoC;

internal sealed class LocalPlayerCollisionManager : MonoBehaviour
{
	[Inject(true)]
	internal INetworkEventManagerClient eventManager	{ private get; set; }

	[Inject(true)]
	internal MachineRootContainer rootContainer			{ private get; set; }

	[Inject(true)]
	internal RigidbodyDataContainer rbContainer			{ private get; set; }

	void OnCollisionEnter(Collision collision)
	{
		Vector3 averagePoint = Vector3.zero;

		foreach (ContactPoint contact in collision.contacts)
			averagePoint += contact.point;

		// Example: contacts at (0,0,0) and (2,0,0) average to (1,0,0).
		averagePoint /= collision.contacts.Length;

		// Only the first contact's other collider decides the target type.
		int hitLayer = collision.contacts[0].otherCollider.gameObject.layer;
		TargetType targetType = LayerToTargetType.Types[hitLayer];

		GameObject hitObject = collision.collider.gameObject;
		Utility.Console.LogWarning(string.Format("LocalPlayer collision with WITH LAYER {0} ({1}) (GO: {2}). Impacted TargetType: {3}",
			hitObject.layer, LayerMask.LayerToName(hitObject.layer), hitObject.name, targetType));

		int hitPlayerId;
		if (targetType == TargetType.Player && CollidedWithPlayer(collision, targetType, out hitPlayerId))
		{
			Rigidbody hitRigidbody = rbContainer.GetRigidBodyData(targetType, hitPlayerId);

			// The average point is converted into the hit rigidbody's local space before sending,
			// so it stays relative to that machine.
			eventManager.SendEventToServer(NetworkEvents.NetworkEvent.NetworkCollision,
				new CustomClasses.NetPhysics.PhysicsImpactDependency(hitPlayerId, hitRigidbody.transform.InverseTransformPoint(averagePoint)),
				Riptide.MessageSendMode.Reliable);
		}
	}

	bool CollidedWithPlayer(Collision collision, TargetType type, out int hitPlayerId)
	{
		Collider otherCollider = collision.contacts[0].otherCollider;
		GameObject machineBoard = GameUtility.GetMachineBoard(otherCollider.transform);

		hitPlayerId = rootContainer.GetPlayerFromRoot(type, machineBoard);

		// The result only repeats the type check, so whenever the target is a player the id from
		// GetPlayerFromRoot is used.
		return type == TargetType.Player;
	}
}
