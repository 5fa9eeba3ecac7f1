namespace SocialServiceLayer
{
    class GetPlatoonDataRequest : SocialRequest<Platoon>, IGetPlatoonDataRequest
    {
        public GetPlatoonDataRequest() : base(SocialOperationCode.GetPlatoonData, SocialStringCode.GET_PLATOON_DATA_FAILED, PlatoonData)
        {
        }

        /// <summary>
        /// Nothing is kept between requests: each one asks the server.
        /// </summary>
        public void ForceRefresh()
        {
        }
    }
}
