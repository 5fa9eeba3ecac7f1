namespace SocialServiceLayer
{
    class AcceptPlatoonInviteRequest : SocialRequest<Platoon>, IAcceptPlatoonInviteRequest
    {
        public AcceptPlatoonInviteRequest() : base(SocialOperationCode.AcceptPlatoonInvite, SocialStringCode.ACCEPT_PLATOON_INVITE_FAILED, PlatoonData)
        {
        }
    }
}
