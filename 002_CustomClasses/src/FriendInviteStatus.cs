/// <summary>
/// Byte-sized friend invite states. None is 3, not 0, so the default value is InviteSent.
/// </summary>
internal enum FriendInviteStatus : byte
{
    InviteSent = 0,
    InvitePending = 1,
    Accepted = 2,
    None = 3,
}
