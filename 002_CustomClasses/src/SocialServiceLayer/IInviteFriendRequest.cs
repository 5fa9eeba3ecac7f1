using System.Collections.Generic;
using Svelto.ServiceLayer;

namespace SocialServiceLayer
{
    /// <summary>
    /// Invites the named player as a friend; answers with the updated friend list.
    /// </summary>
    interface IInviteFriendRequest : IServiceRequest, IServiceRequest<string>, IAnswerOnComplete<IList<Friend>>
    {
    }
}
