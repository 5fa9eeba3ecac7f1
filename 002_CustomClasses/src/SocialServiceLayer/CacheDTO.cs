/*
 * Static fields for the social layer: the friend list, social settings keyed by string, the
 * current platoon, and platoon invites stored as strings.
 */
using System.Collections.Generic;

namespace SocialServiceLayer
{
    static class CacheDTO
    {
        internal static List<Friend> friendList;

        internal static Dictionary<string, object> socialSettings;

        internal static Platoon platoon;

        internal static List<string> platoonInvites;
    }
}
