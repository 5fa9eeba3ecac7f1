/*
 * A service request that answers with Platoon data and can be forced to refresh.
 */
using Svelto.ServiceLayer;

namespace SocialServiceLayer
{
    interface IGetPlatoonDataRequest : IServiceRequest, IAnswerOnComplete<Platoon>
    {
        void ForceRefresh();
    }
}
