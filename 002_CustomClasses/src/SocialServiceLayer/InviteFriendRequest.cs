using System.Collections.Generic;

namespace SocialServiceLayer
{
    class InviteFriendRequest : SocialRequest<IList<Friend>>, IInviteFriendRequest
    {
        public InviteFriendRequest() : base(SocialOperationCode.InviteFriend, SocialStringCode.INVITE_FRIEND_FAILED, FriendList)
        {
        }
    }
}
