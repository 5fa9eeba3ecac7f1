// Stands in for the social server's request (see SocialRequest).

namespace SocialServiceLayer
{
    class GetPlatoonDataRequest : SocialRequest<Platoon>, IGetPlatoonDataRequest
    {
        public GetPlatoonDataRequest() : base(SocialStringCode.GET_PLATOON_DATA_FAILED)
        {
        }

        public void ForceRefresh()
        {
        }
    }
}
