// Stands in for the social server's request (see SocialRequest).

namespace SocialServiceLayer
{
    class KickFromPlatoonRequest : SocialRequest<Platoon>, IKickFromPlatoonRequest
    {
        public KickFromPlatoonRequest() : base(SocialStringCode.KICK_FROM_PLATOON_FAILED)
        {
        }

        public void Inject(string playerName)
        {
        }
    }
}
