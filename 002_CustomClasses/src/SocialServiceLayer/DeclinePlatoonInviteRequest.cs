// Stands in for the social server's request (see SocialRequest).

namespace SocialServiceLayer
{
    class DeclinePlatoonInviteRequest : SocialRequest<string[]>, IDeclinePlatoonInviteRequest
    {
        public DeclinePlatoonInviteRequest() : base(SocialStringCode.DECLINE_PLATOON_INVITE_FAILED)
        {
        }

        public void Inject(string playerName)
        {
        }
    }
}
