/*
 * Forces the scene's global fog into linear mode, fading in between 35 and 228.75 units from the
 * camera.
 */
namespace CustomClasses
{
    internal static class FogValidator
    {
        internal static void ValidateFog()
        {
            UnityEngine.RenderSettings.fogMode = UnityEngine.FogMode.Linear;
            UnityEngine.RenderSettings.fogStartDistance = 35f;
            UnityEngine.RenderSettings.fogEndDistance = 228.75f;
        }
    }
}
