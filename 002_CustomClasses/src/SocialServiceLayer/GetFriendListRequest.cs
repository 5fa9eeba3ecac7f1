using System.Collections.Generic;

namespace SocialServiceLayer
{
    class GetFriendListRequest : SocialRequest<IList<Friend>>, IGetFriendListRequest
    {
        public GetFriendListRequest() : base(SocialOperationCode.RequestFriendList, SocialStringCode.GET_FRIEND_LIST_FAILED, FriendList)
        {
        }

        /// <summary>
        /// Nothing is kept between requests: each one asks the server.
        /// </summary>
        public void ClearCache()
        {
        }
    }
}
