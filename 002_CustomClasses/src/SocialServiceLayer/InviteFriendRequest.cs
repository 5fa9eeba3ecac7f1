// Stands in for the social server's request (see SocialRequest).
using System.Collections.Generic;

namespace SocialServiceLayer
{
    class InviteFriendRequest : SocialRequest<IList<Friend>>, IInviteFriendRequest
    {
        public InviteFriendRequest() : base(SocialStringCode.INVITE_FRIEND_FAILED)
        {
        }

        public void Inject(string playerName)
        {
        }
    }
}
