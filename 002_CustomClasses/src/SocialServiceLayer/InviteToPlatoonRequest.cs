namespace SocialServiceLayer
{
    class InviteToPlatoonRequest : SocialRequest<Platoon>, IInviteToPlatoonRequest
    {
        public InviteToPlatoonRequest() : base(SocialOperationCode.InviteToPlatoon, SocialStringCode.INVITE_TO_PLATOON_FAILED, PlatoonData)
        {
        }
    }
}
