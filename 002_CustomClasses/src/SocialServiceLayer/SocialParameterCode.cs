/*
 * Byte-sized parameter keys with explicit values. 13 and 19 to 29 are unassigned, and Settings
 * sits at 30.
 */
namespace SocialServiceLayer
{
    public enum SocialParameterCode : byte
    {
        Guid                = 0,
        UserName            = 1,
        IsOnline            = 2,
        Status              = 3,
        Count               = 4,
        FriendList          = 5,
        Tier                = 6,
        UserList            = 7,
        UserExists          = 8,
        TierList            = 9,
        InviteAccepted      = 10,
        InQueue             = 11,
        UserName2           = 12,
        /// <summary>
        /// IdealLobby is 14 because 13 has no name.
        /// </summary>
        IdealLobby          = 14,
        HasPremium          = 15,
        PlatoonId           = 16,
        PlatoonLeader       = 17,
        StatusList          = 18,
        /// <summary>
        /// Keep these numbers fixed, since a value's meaning is its number and not its position.
        /// </summary>
        Settings            = 30
    }
}
