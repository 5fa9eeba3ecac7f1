namespace SocialServiceLayer
{
    class DeclineAllPlatoonInvitesRequest : SocialRequest<string[]>, IDeclineAllPlatoonInvitesRequest
    {
        public DeclineAllPlatoonInvitesRequest() : base(SocialOperationCode.DeclineAllPlatoonInvites, SocialStringCode.DECLINE_PLATOON_INVITE_FAILED, PlatoonInvites)
        {
        }
    }
}
