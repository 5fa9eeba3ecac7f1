/*
 * Builds the persistent-settings keys for the local player's chat settings from the player name.
 */
namespace CustomClasses
{
    static class LocalChatDataKeys
    {
        internal static string GetChatLanguageKey()
        {
            var username = PlayerIOUtility.Instance.MyPlayerName;
            var enviro = PlayerIOUtility.Instance.ShortEnvironmentId;
            // On the live environment the environment part becomes "live", giving
            // ChatLang_<name>_live; other environments use their short id. The enabled and filter
            // keys have no environment part, so they are shared across environments.
            if (PlayerIOUtility.Instance.isLiveEnvironment == true)
            {
                enviro = "live";
            }
            return "ChatLang_" + username + "_" + enviro;
        }
        internal static string GetChatEnabledKey()
        {
            var username = PlayerIOUtility.Instance.MyPlayerName;
            return "ChatEnabled_" + username;
        }
        internal static string GetFilterEnabledKey()
        {
            var username = PlayerIOUtility.Instance.MyPlayerName;
            return "ChatFilter_" + username;
        }
    }
}
