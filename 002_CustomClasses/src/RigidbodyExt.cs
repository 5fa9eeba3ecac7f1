using Framework;
using UnityEngine;

/// <summary>
/// Only the transform's rotation is used for these conversions, so a local Z always means the
/// body's forward axis.
/// </summary>
static class RigidbodyExt
{
	/// <summary>
	///  Convert linear velocity to local (vehicle) space.
	/// </summary>
	public static Vector3 GetLocalVelocity(this Rigidbody rb)
	{
		return rb.transform.InverseTransformDirection(rb.velocity);
	}

	/// <summary>
	///  Convert angular velocity to local (vehicle) space.
	/// </summary>
	public static Vector3 GetLocalAngularVelocity(this Rigidbody rb)
	{
		return rb.transform.InverseTransformDirection(rb.angularVelocity);
	}

	/// <summary>
	///  Input linear velocity in local (vehicle) space.
	/// </summary>
	public static void SetLocalVelocity(this Rigidbody rb, Vector3 localVelocity)
	{
		// Expects a local vector and converts it to world space, because Rigidbody.velocity is in
		// world space.
		rb.velocity = rb.transform.TransformDirection(localVelocity);
	}

	/// <summary>
	///  Input angular velocity in local (vehicle) space.
	/// </summary>
	public static void SetLocalAngularVelocity(this Rigidbody rb, Vector3 localAngularVelocity)
	{
		rb.angularVelocity = rb.transform.TransformDirection(localAngularVelocity);
	}
}
