using Svelto.ServiceLayer;

namespace SocialServiceLayer
{
    /// <summary>
    /// Invites the named player to the local player's platoon; answers with the updated platoon.
    /// </summary>
    interface IInviteToPlatoonRequest : IServiceRequest, IServiceRequest<string>, IAnswerOnComplete<Platoon>
    {
    }
}
