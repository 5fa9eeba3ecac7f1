/*
 * Maps each DeltaTimeType value to the matching TimeC delta: scaled, real, unscaled or fixed.
 */
using UnityEngine;

namespace CustomClasses.Utils
{
    public static class DeltaTimeTypeExt
    {
        /// <summary>
        /// Gets the appropriate deltatime corresponding to the enum value.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static float Resolve(this DeltaTimeType type)
        {
            switch (type)
            {
                case DeltaTimeType.DeltaTime:
                    return TimeC.deltaTime;
                case DeltaTimeType.DeltaTimeReal:
                    return TimeC.realDeltaTime;
                case DeltaTimeType.DeltaTimeUnscaled:
                    return TimeC.unscaledDeltaTime;
                case DeltaTimeType.DeltaTimeFixed:
                    return TimeC.fixedDeltaTime;

                // An unknown value logs an error and yields 0, so anything scaled by the result
                // stops advancing for that call.
                default:
                    Debug.LogError($"Unknown DeltaTimeType: {type}");
                    return 0;
            }
        }
    }
}
