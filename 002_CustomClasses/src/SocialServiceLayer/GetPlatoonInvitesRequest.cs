// Stands in for the social server's request (see SocialRequest).

namespace SocialServiceLayer
{
    class GetPlatoonInvitesRequest : SocialRequest<string[]>, IGetPlatoonInvitesRequest
    {
        public GetPlatoonInvitesRequest() : base(SocialStringCode.GET_PLATOON_INVITES_FAILED)
        {
        }

        public void ForceRefresh()
        {
        }
    }
}
