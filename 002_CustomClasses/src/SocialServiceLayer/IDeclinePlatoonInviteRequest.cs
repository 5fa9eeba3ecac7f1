using Svelto.ServiceLayer;

namespace SocialServiceLayer
{
    /// <summary>
    /// Declines the named inviter's platoon invite; answers with the invites still pending.
    /// </summary>
    interface IDeclinePlatoonInviteRequest : IServiceRequest, IServiceRequest<string>, IAnswerOnComplete<string[]>
    {
    }
}
