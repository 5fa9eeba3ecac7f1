using System;
using UnityEngine;

/// <summary>
/// Friction settings of a wheel collider. Grip is scaled by the ground's friction
/// and eased from the standing stiffness to the full-speed stiffness as the RPM ratio rises.
/// </summary>
[Serializable]
public class WheelFriction
{
	public float extremumSlip = 1f;
	public float extremumValue = 1f;
	public float asymptoteSlip = 2f;
	public float asymptoteValue = 0.5f;

	public float forwardStiffness = 1f;
	public float forwardStiffnessAtMaxRPM = 1f;
	public float sidewaysStiffness = 1f;
	public float sidewaysStiffnessAtMaxRPM = 1f;

	public WheelFrictionCurve GetForwardWheelFrictionCurve(float groundFriction, float rpmRatio)
	{
		return BuildCurve(groundFriction * Mathf.Lerp(forwardStiffness, forwardStiffnessAtMaxRPM, Mathf.Abs(rpmRatio)));
	}

	public WheelFrictionCurve GetSidewaysWheelFrictionCurve(float groundFriction, float rpmRatio)
	{
		return BuildCurve(groundFriction * Mathf.Lerp(sidewaysStiffness, sidewaysStiffnessAtMaxRPM, Mathf.Abs(rpmRatio)));
	}

	WheelFrictionCurve BuildCurve(float stiffness)
	{
		WheelFrictionCurve curve = new WheelFrictionCurve();
		curve.extremumSlip = extremumSlip;
		curve.extremumValue = extremumValue;
		curve.asymptoteSlip = asymptoteSlip;
		curve.asymptoteValue = asymptoteValue;
		curve.stiffness = stiffness;
		return curve;
	}
}
