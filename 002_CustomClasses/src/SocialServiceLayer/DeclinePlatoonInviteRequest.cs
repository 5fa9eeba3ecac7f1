namespace SocialServiceLayer
{
    class DeclinePlatoonInviteRequest : SocialRequest<string[]>, IDeclinePlatoonInviteRequest
    {
        public DeclinePlatoonInviteRequest() : base(SocialOperationCode.DeclinePlatoonInvite, SocialStringCode.DECLINE_PLATOON_INVITE_FAILED, PlatoonInvites)
        {
        }
    }
}
