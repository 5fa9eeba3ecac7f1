/*
 * Failure keys for social operations, numbered from zero in declaration order.
 */
namespace SocialServiceLayer
{
    enum SocialStringCode
    {   
        GET_FRIEND_LIST_FAILED,
        REMOVE_FRIEND_FAILED,
        INVITE_FRIEND_FAILED,
        ACCEPT_FRIEND_FAILED,
        CANCEL_FRIEND_FAILED,
        DECLINE_FRIEND_FAILED,
        GET_SOCIAL_SETTINGS_FAILED,
        SET_SOCIAL_SETTINGS_FAILED,
        INVITE_TO_PLATOON_FAILED,
        ACCEPT_PLATOON_INVITE_FAILED,
        DECLINE_PLATOON_INVITE_FAILED,
        LEAVE_PLATOON_FAILED,
        KICK_FROM_PLATOON_FAILED,
        SET_PLATOON_TIER_FAILED,
        SET_PLATOON_IDEAL_LOBBY_FAILED,
        SET_PLATOON_MEMBER_STATUS_FAILED,
        GET_PLATOON_DATA_FAILED,
        GET_PLATOON_INVITES_FAILED,
        START_FRIEND_CHAT_FAILED,
        /// <summary>
        /// Its value, 19, equals the number of codes above it; add new codes before this one so it
        /// stays a valid count.
        /// </summary>
        LENGTH_IS_THE_LAST_ONE
    }
}
