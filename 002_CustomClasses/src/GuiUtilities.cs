/*
 * Formats counts of seconds as clock strings.
 */
using UnityEngine;

class GuiUtilities
{
    /// <summary>
    /// Minutes are unpadded and seconds are padded to two digits: 125.7 gives 2 minutes and
    /// floor(5.7) = 5, so "2:05".
    /// </summary>
    public static string FormatTime(float seconds)
    {
        int flooredMinutes = Mathf.FloorToInt(seconds / 60);
        string secondsFlooredString = Mathf.FloorToInt(seconds - flooredMinutes*60).ToString("D2");
        return flooredMinutes + ":" + secondsFlooredString;
    }

    /// <summary>
    /// 3725 gives 62 minutes and 5 seconds, then 1 hour and 2 minutes, so "1:02:05"; hours are
    /// neither padded nor capped.
    /// </summary>
    public static string FormatTimeHMMSS(int seconds)
    {
        int flooredMinutes = Mathf.FloorToInt(seconds / (float)60);
        seconds = Mathf.FloorToInt(seconds - flooredMinutes*60);
        int flooredHours = Mathf.FloorToInt(flooredMinutes / (float)60);
        flooredMinutes = Mathf.FloorToInt(flooredMinutes - flooredHours*60);
        string timeString = flooredHours + ":" + flooredMinutes.ToString("D2") + ":" + seconds.ToString("D2");
        return timeString;
    }
}
