/*
 * Maps each TimeType value to a clock reading: TimeC.time, TimeC.timeSinceLevelLoad or
 * NetworkTime.FloatTime.
 */
using Simulation;
using UnityEngine;

namespace CustomClasses.Utils
{
    public static class TimeTypeExt
    {
        /// <summary>
        /// Gets the appropriate time corresponding to the enum value.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static float Resolve(this TimeType type)
        {
            switch (type)
            {
                case TimeType.Time:
                    return TimeC.time;
                case TimeType.TimeSinceLevelLoad:
                    return TimeC.timeSinceLevelLoad;
                case TimeType.NetworkTime:
                    return NetworkTime.FloatTime;

                // An unknown value logs an error and returns 0 rather than throwing.
                default:
                    Debug.LogError($"Unknown TimeType: {type}");
                    return 0;
            }
        }
    }
}
