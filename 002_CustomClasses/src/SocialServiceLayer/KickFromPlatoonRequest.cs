namespace SocialServiceLayer
{
    class KickFromPlatoonRequest : SocialRequest<Platoon>, IKickFromPlatoonRequest
    {
        public KickFromPlatoonRequest() : base(SocialOperationCode.KickFromPlatoon, SocialStringCode.KICK_FROM_PLATOON_FAILED, PlatoonData)
        {
        }
    }
}
