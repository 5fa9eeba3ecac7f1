/*
 * Static holder for the current holiday type, set by Submit from LoadHolidayRequest, together with
 * an IsHalloween extension method. Until Submit runs, HolidayType holds the enum's default value
 * 0.
 */
using UnityEngine;
using Utility;

namespace CustomClasses.Seasonal
{
    public static class SeasonalContent
    {
        public static SeasonalHolidayType HolidayType { get; private set; }

        public static bool IsHalloween(this SeasonalHolidayType type)
        {
            return type == SeasonalHolidayType.Halloween;
        }

        internal static void Submit(SeasonalHolidayType type)
        {
            HolidayType = type;
            Console.SystemLog(string.Format("Submitted seasonal holiday type: {0} (int: {1})", type, (int)type));
        }
    }
}
