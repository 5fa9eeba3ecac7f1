namespace SocialServiceLayer
{
    /// <summary>
    /// These are byte codes sent over the wire. The implicit values give InviteFriend 0 through
    /// CancelInvite 5.
    /// </summary>
    public enum SocialOperationCode : byte
    {
        InviteFriend,                               // Send invite to another user
        AcceptFriend,                               // Accept friend request
        DeclineFriend,                              // Decline friend request
        RemoveFriend,                               // Remove an existing friend
        RequestFriendList,                          // Request list of friends
        CancelInvite,                               // Cancel a sent invite
        /// <summary>
        /// Setting 10 explicitly leaves 6 to 9 unassigned. The members after it count on from here
        /// up to DeclineAllPlatoonInvites at 20, so inserting one shifts everything up to 20.
        /// </summary>
        InviteToPlatoon = 10,
        AcceptPlatoonInvite,
        DeclinePlatoonInvite,
        LeavePlatoon,
        KickFromPlatoon,
        SetPlatoonTier,
        SetPlatoonIdealLobby,
        SetPlatoonMemberStatus,
        GetPlatoonData,
        GetPlatoonInvites,
        DeclineAllPlatoonInvites,
        /// <summary>
        /// GetSettings and SetSetting are fixed at 24 and 25 regardless of what comes before them.
        /// </summary>
        GetSettings = 24,
        SetSetting = 25,
        StartFriendChat = 30                        // Send invite to start a friend chat to another user
    }
}
