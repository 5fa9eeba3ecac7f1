/*
 * Serializable tuning values for weapon accuracy: movement speed thresholds, inaccuracy angles in
 * degrees, and decay and recovery times for movement, gun rotation and repeated fire.
 */
using System;

[Serializable]
public sealed class WeaponAccuracy
{
    public float MovementMaxThresholdSpeed = 3;
    public float MovementMinThresholdSpeed = 3;
    public float MovementInAccuracyDecayTime = 1f;
    public float MovementInAccuracyRecoveryTime = 0.5f;

    public float BaseInAccuracyDegrees;

    public float MovementInAccuracyDegrees;

    public float GunRotationThresholdSlow;
    public float SlowRotationInAccuracyDecayTime;
    public float QuickRotationInAccuracyDecayTime;

    public float RepeatFireInAccuracyTotalDegrees;
    public float RepeatFireInAccuracyDecayTime = 1f;
    public float RepeatFireInAccuracyRecoveryTime = 0.5f;

    public float FireInstantAccuracyDecayDegrees;
}
