namespace SocialServiceLayer
{
    enum SocialEventCode : byte
    {
        PlatoonTierChanged
    }
}
