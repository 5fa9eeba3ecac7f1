using UnityEngine;

/// <summary>
/// Crosshair colours shared by every crosshair; Config copies the configured values in.
/// </summary>
internal static class CrosshairColours
{
    public static Color RegularColour = Color.white;
    public static Color EnemyIndicatorColour = Color.white;
    public static Color HitColour = Color.red;
    public static Color HitShieldsColour = Color.blue;
    public static Color HealColour = Color.green;
    public static Color WeaponryDisabledColor = Color.grey;

    public static Color PlasmaChargingColour = Color.blue;
    public static Color PlasmaChargeFinishedColour = Color.white;
    public static Color PlasmaIdleColour = Color.white;

    public static Color RailChargeCellColour = Color.blue;

    public static Color NanoRangeIndicatorFriendlyColor = Color.blue;
    public static Color NanoRangeIndicatorEnemyColor = Color.red;
}
