using Svelto.ServiceLayer;

namespace SocialServiceLayer
{
    /// <summary>
    /// Joins the platoon of the named inviter; answers with that platoon.
    /// </summary>
    interface IAcceptPlatoonInviteRequest : IServiceRequest, IServiceRequest<string>, IAnswerOnComplete<Platoon>
    {
    }
}
