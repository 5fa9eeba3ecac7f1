/*
 * A service request that answers with invites as a string array and can be forced to refresh.
 */
using Svelto.ServiceLayer;

namespace SocialServiceLayer
{
    interface IGetPlatoonInvitesRequest: IServiceRequest, IAnswerOnComplete<string[]>
    {
        void ForceRefresh();
    }
}
