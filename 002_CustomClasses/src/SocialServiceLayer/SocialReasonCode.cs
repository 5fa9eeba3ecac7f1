/*
 * Reasons a social operation can give, numbered in declaration order from NONE at zero.
 */
namespace SocialServiceLayer
{
    enum SocialReasonCode
    {
        NONE,
        UNEXPECTED_ERROR,
        USER_DOES_NOT_EXIST,
        USER_ALREADY_FRIENDS,
        MAX_FRIENDS,
        TARGET_MAX_FRIENDS,
        USER_NOT_FRIEND,
        INVITE_ALREADY_SENT,
        USER_IS_SELF,
        DATABASE_ERROR,
        USER_NOT_ONLINE,
        AUTO_DECLINED_FRIEND,
        USER_ACCEPTS_PLATOON_INVITES_FROM_FRIENDS_ONLY,
        PLATOON_IS_FULL,
        USER_NOT_IN_PLATOON,
        USER_NOT_PLATOON_LEADER,
        NO_INVITE_TO_ACCEPT,
        ALREADY_INVITED,
        THEY_NOT_IN_PLATOON,
        THEY_NOT_PLATOON_LEADER,
        WAITING_FOR_INVITE_RESPONSE,
        NO_CONNECTION,
        /// <summary>
        /// Its value, 22, equals the count of codes above it, so new codes go before it to keep
        /// that true.
        /// </summary>
        LENGTH_IS_THE_LAST_ONE
    }
}
