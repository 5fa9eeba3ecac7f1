/*
 * A service request that answers with a friend list whose cache can be cleared.
 */
using Svelto.ServiceLayer;
using System.Collections.Generic;

namespace SocialServiceLayer
{
    interface IGetFriendListRequest : IServiceRequest, IAnswerOnComplete<IList<Friend>>
    {
        void ClearCache();
    }

}
