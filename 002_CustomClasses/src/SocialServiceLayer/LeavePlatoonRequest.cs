namespace SocialServiceLayer
{
    class LeavePlatoonRequest : SocialRequest<Platoon>, ILeavePlatoonRequest
    {
        public LeavePlatoonRequest() : base(SocialOperationCode.LeavePlatoon, SocialStringCode.LEAVE_PLATOON_FAILED, PlatoonData)
        {
        }
    }
}
