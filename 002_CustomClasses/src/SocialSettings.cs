/// <summary>
/// The player's social settings: whether platoon invites are taken from friends only.
/// </summary>
internal sealed class SocialSettings
{
    bool _friendsOnlyPlatoonInvites;

    public bool IsFriendsOnlyPlatoonInvites()
    {
        return _friendsOnlyPlatoonInvites;
    }

    public void ChangeFriendsOnlyPlatoonInvitesSetting(bool friendsOnly)
    {
        _friendsOnlyPlatoonInvites = friendsOnly;
    }
}
