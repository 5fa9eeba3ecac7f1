namespace SocialServiceLayer
{
    class GetPlatoonInvitesRequest : SocialRequest<string[]>, IGetPlatoonInvitesRequest
    {
        public GetPlatoonInvitesRequest() : base(SocialOperationCode.GetPlatoonInvites, SocialStringCode.GET_PLATOON_INVITES_FAILED, PlatoonInvites)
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
