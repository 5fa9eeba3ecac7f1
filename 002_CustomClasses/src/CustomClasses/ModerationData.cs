/*
 * Process-wide role flags: Reset clears all three, HasModerationPowers is true when any is set,
 * and IsDevOrTestBuild mirrors IsDev alone.
 */
namespace CustomClasses
{
    internal static class ModerationData
    {
        internal static bool IsMod;
        internal static bool IsAdmin;
        internal static bool IsDev;

        internal static bool IsDevOrTestBuild { get { return IsDev; } }

        internal static void Reset()
        {
            IsMod = IsAdmin = IsDev = false;
        }
        internal static bool HasModerationPowers()
        {
            return (IsMod || IsAdmin || IsDev);
        }
    }
}
