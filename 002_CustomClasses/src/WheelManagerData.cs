/*
 * Copies inspector tuning values into WheelManager's static fields on Awake. Every WheelManager
 * then reads the same steering, suspension, differential and curve settings. With several
 * instances the last Awake wins, and the values must be set before any wheel manager ticks.
 */
using UnityEngine;

public sealed class WheelManagerData : MonoBehaviour
{
    public InterpollationCurve torqueCurveType = InterpollationCurve.InverseSquare;
    public InterpollationCurve accelerationCurveType = InterpollationCurve.FastIncrease;
    public float differentialScalerMinSpeed = -0.1f;
    public float differentialScalerMaxSpeed;
    public float maxSteeringReduction = 0.6f;      // Steering reduction at 100% RPM
    public float suspensionHeightReduction = 2f;
    public float steeringSpeed = 100f;              // Angle steering speed
    public float maxSteeringAngle = 25f;

    void Awake()
    {
        WheelManager.torqueCurveType = torqueCurveType;
        WheelManager.accelerationCurveType = accelerationCurveType;
        WheelManager.differentialScalerMinSpeed = differentialScalerMinSpeed;
        WheelManager.differentialScalerMaxSpeed = differentialScalerMaxSpeed;
        WheelManager.maxSteeringReduction = maxSteeringReduction;
        WheelManager.suspensionHeightReduction = suspensionHeightReduction;
        WheelManager.steeringSpeed = steeringSpeed;
        WheelManager.maxSteeringAngle = maxSteeringAngle;
    }
}
