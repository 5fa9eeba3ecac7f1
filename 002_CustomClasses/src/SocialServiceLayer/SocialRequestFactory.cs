using Svelto.ServiceLayer;

namespace SocialServiceLayer
{
    /// <summary>
    /// The social server's requests; those that name a player take it as a string.
    /// </summary>
    class SocialRequestFactory : ServiceRequestFactory, ISocialRequestFactory
    {
        public SocialRequestFactory()
        {
            AddRelation<IGetFriendListRequest, GetFriendListRequest>();
            AddRelation<IInviteFriendRequest, InviteFriendRequest, string>();
            AddRelation<IGetPlatoonDataRequest, GetPlatoonDataRequest>();
            AddRelation<IGetPlatoonInvitesRequest, GetPlatoonInvitesRequest>();
            AddRelation<IInviteToPlatoonRequest, InviteToPlatoonRequest, string>();
            AddRelation<IAcceptPlatoonInviteRequest, AcceptPlatoonInviteRequest, string>();
            AddRelation<IDeclinePlatoonInviteRequest, DeclinePlatoonInviteRequest, string>();
            AddRelation<IDeclineAllPlatoonInvitesRequest, DeclineAllPlatoonInvitesRequest>();
            AddRelation<ILeavePlatoonRequest, LeavePlatoonRequest>();
            AddRelation<IKickFromPlatoonRequest, KickFromPlatoonRequest, string>();
        }
    }
}
