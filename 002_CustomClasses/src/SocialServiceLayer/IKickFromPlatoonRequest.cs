using Svelto.ServiceLayer;

namespace SocialServiceLayer
{
    /// <summary>
    /// Removes the named member from the platoon; answers with the updated platoon.
    /// </summary>
    interface IKickFromPlatoonRequest : IServiceRequest, IServiceRequest<string>, IAnswerOnComplete<Platoon>
    {
    }
}
