/*
 * Forwards SecondsToTimerMMSS to GuiUtilities.FormatTime; the Obsolete attribute makes every call
 * site raise a compiler warning.
 */
using System;
using UnityEngine;

namespace CustomClasses.Utils
{
    internal static class TimeToString
    {
        [Obsolete("Use GuiUtilities.FormatTime instead")]
        public static string SecondsToTimerMMSS(float timeSeconds)
        {
            return GuiUtilities.FormatTime(timeSeconds);
        }
    }
}
