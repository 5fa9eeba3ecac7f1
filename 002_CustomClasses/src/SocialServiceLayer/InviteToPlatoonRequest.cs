// Stands in for the social server's request (see SocialRequest).

namespace SocialServiceLayer
{
    class InviteToPlatoonRequest : SocialRequest<Platoon>, IInviteToPlatoonRequest
    {
        public InviteToPlatoonRequest() : base(SocialStringCode.INVITE_TO_PLATOON_FAILED)
        {
        }

        public void Inject(string playerName)
        {
        }
    }
}
