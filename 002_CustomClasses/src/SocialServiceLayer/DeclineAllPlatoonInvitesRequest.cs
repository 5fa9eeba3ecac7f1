// Stands in for the social server's request (see SocialRequest).

namespace SocialServiceLayer
{
    class DeclineAllPlatoonInvitesRequest : SocialRequest<string[]>, IDeclineAllPlatoonInvitesRequest
    {
        public DeclineAllPlatoonInvitesRequest() : base(SocialStringCode.DECLINE_PLATOON_INVITE_FAILED)
        {
        }
    }
}
