/*
 * Returns the first directional light in the scene not named LightFakeBounce or BounceLight, or
 * null; on RC_Planet_Mars_03, lights below 0.5 intensity are skipped too.
 */
using System;
using UnityEngine;

internal static class GraphicsUtilities
{
    public static Light FindSun()
    {
        Light[] lights = UnityEngine.Object.FindObjectsOfType<Light>();
        foreach (var item in lights)
        {
            if (item.type == LightType.Directional && (LobbyClientUnity.levelToEnter != "RC_Planet_Mars_03" || !(item.intensity < 0.5f)) && item.gameObject.name != "LightFakeBounce" && item.gameObject.name != "BounceLight")
            {
                return item;
            }
        }
        return null;
    }
}
