using UnityEngine;

namespace CustomClasses
{
    /// <summary>
    /// Scale factors from Unity units to display units for the speedometer and altimeter.
    /// </summary>
    public static class UnitConversion
    {
        // This is what the configured velocity will be (by default) multiplied with before being displayed as metric or imperial
        public const float UNITY_VELOCITY_TO_MPH = 11.400f;
        /// <summary>
        /// This equals UNITY_VELOCITY_TO_MPH × MPH_TO_KPH (11.4 × 1.609344 ≈ 18.3465).
        /// </summary>
        public const float UNITY_VELOCITY_TO_KPH = 18.346521f;
		/// <summary>
		/// This equals UNITY_VELOCITY_TO_MPH × MPH_TO_METERS_PER_S (11.4 × 0.44704 ≈ 5.0963).
		/// </summary>
		public const float UNITY_VELOCITY_TO_METERS_PER_S = 5.096256f;
        public const float MPH_TO_KPH = 1.609344f;
        public const float MPH_TO_METERS_PER_S = 0.44704f;

        // This is what the configured distance will be (by default) multiplied with before being displayed as metric or imperial
        public const float UNITY_DISTANCE_TO_FEET = 15f;
        /// <summary>
        /// This equals UNITY_DISTANCE_TO_FEET × FEET_TO_METERS (15 × 0.3048 = 4.572), so one Unity
        /// unit reads as 15 ft or 4.572 m.
        /// </summary>
        public const float UNITY_DISTANCE_TO_METERS = 4.572f;
        public const float FEET_TO_METERS = 0.3048f;

        public static float GetConfiggedDisplayVelocity(float unityVel, out UnitType unitType)
        {
            // Miles per hour is the default when the KPH setting is off. For example, a speed of 2
            // reads 22.8 mph or about 36.69 km/h.
            if (Config.Current.HUDSettings.SpeedometerInKPH)
            {
                unitType = UnitType.KilometersPerHour;
                return unityVel * (UNITY_VELOCITY_TO_KPH);
            }

            unitType = UnitType.MilesPerHour;
            return unityVel * (UNITY_VELOCITY_TO_MPH);
        }

        /// <summary>
        /// Given a distance in unity units, go from there to distance in meters or feet (determined by config),
        /// which is the default config pref (that the user can override).
        /// </summary>
        /// <returns>The converted distance.</returns>
        /// <param name="unityDist">Unity distance.</param>
        /// <param name="unitType">Unit type.</param>
        public static float GetConfiggedDisplayDistance(float unityDist, out UnitType unitType)
        {
            // Feet is the default when the meters setting is off. For example, 10 units reads 150
            // ft or 45.72 m.
            if (Config.Current.HUDSettings.AltimeterInMeters)
            {
                unitType = UnitType.Meters;
                return unityDist * UNITY_DISTANCE_TO_METERS;
            }

            unitType = UnitType.Feet;
            return unityDist * UNITY_DISTANCE_TO_FEET;
        }
    }
}
