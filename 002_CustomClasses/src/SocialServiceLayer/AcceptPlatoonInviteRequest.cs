// Stands in for the social server's request (see SocialRequest).

namespace SocialServiceLayer
{
    class AcceptPlatoonInviteRequest : SocialRequest<Platoon>, IAcceptPlatoonInviteRequest
    {
        public AcceptPlatoonInviteRequest() : base(SocialStringCode.ACCEPT_PLATOON_INVITE_FAILED)
        {
        }

        public void Inject(string playerName)
        {
        }
    }
}
