using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses yield instructions so coroutines do not allocate a new one on every wait.
/// </summary>
public class WaitCache
{
    private static readonly WaitForEndOfFrame _WaitForEndofFrame = new WaitForEndOfFrame();
    private static readonly WaitForFixedUpdate _WaitForFixedUpdate = new WaitForFixedUpdate();


    private static readonly Dictionary<float, WaitForSeconds> _WaitDict = new Dictionary<float, WaitForSeconds>(new EqualityComparer());


    public static WaitForEndOfFrame WaitForEndOfFrame()
    {
        return _WaitForEndofFrame;
    }

    public static WaitForFixedUpdate WaitForFixedUpdate
    {
        get { return _WaitForFixedUpdate; }
    }

    /// <summary>
    /// One shared WaitForSeconds per distinct duration; durations are only added, never evicted.
    /// </summary>
    public static WaitForSeconds GetWait(float timeSeconds)
    {
        WaitForSeconds value;
        if(_WaitDict.TryGetValue(timeSeconds, out value))
        {
            return value;
        }
        var crt = new WaitForSeconds(timeSeconds);
        _WaitDict.Add(timeSeconds, crt);
        return crt;
    }

    sealed class EqualityComparer : IEqualityComparer<float>
    {
        public bool Equals(float x, float y)
        {
            return EqualityComparer.GetEquatable(x) == EqualityComparer.GetEquatable(y);
        }

        public int GetHashCode(float f)
        {

            return EqualityComparer.GetEquatable(f).GetHashCode();
        }

        /// <summary>
        /// Keys are rounded to 4 decimal places, so 0.50001f and 0.5f share one instance.
        /// </summary>
        private static double GetEquatable(float f)
        {
            return System.Math.Round(f, 4);
        }
    }
}
