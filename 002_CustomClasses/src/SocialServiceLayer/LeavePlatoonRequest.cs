// Stands in for the social server's request (see SocialRequest).

namespace SocialServiceLayer
{
    class LeavePlatoonRequest : SocialRequest<Platoon>, ILeavePlatoonRequest
    {
        public LeavePlatoonRequest() : base(SocialStringCode.LEAVE_PLATOON_FAILED)
        {
        }
    }
}
