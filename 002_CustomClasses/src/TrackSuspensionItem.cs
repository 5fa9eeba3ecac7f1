using System;
using UnityEngine;

/// <summary>
/// One suspended track wheel: the wheel transform moved up and down along a ray cast from
/// raycastingObj, and an optional arm that keeps pointing at it.
/// </summary>
[Serializable]
public sealed class TrackSuspensionItem
{
	public Transform transform;
	public Transform raycastingObj;
	public float raycastDist = 1.0f;
	public Transform suspensionArm;

	[NonSerialized]
	ISuspensionEffect _armEffect;

	public void InitSuspension(Transform track, Transform baseRotation)
	{
		if (suspensionArm == null || transform == null)
			return;

		SuspensionLookAt lookScript = suspensionArm.gameObject.AddComponent<SuspensionLookAt>();
		lookScript.InitialiseLook(transform, baseRotation != null ? baseRotation : track);
		_armEffect = lookScript;
	}

	public void GraphicsTick(float dT)
	{
		if (_armEffect != null && _armEffect.enabled)
			_armEffect.OnTick(dT);
	}
}
