// Stands in for the social server's request (see SocialRequest).
using System.Collections.Generic;

namespace SocialServiceLayer
{
    class GetFriendListRequest : SocialRequest<IList<Friend>>, IGetFriendListRequest
    {
        public GetFriendListRequest() : base(SocialStringCode.GET_FRIEND_LIST_FAILED)
        {
        }

        public void ClearCache()
        {
        }
    }
}
