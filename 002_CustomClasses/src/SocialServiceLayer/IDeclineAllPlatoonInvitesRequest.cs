using Svelto.ServiceLayer;

namespace SocialServiceLayer
{
    /// <summary>
    /// Declines every pending platoon invite; answers with the invites still pending.
    /// </summary>
    interface IDeclineAllPlatoonInvitesRequest : IServiceRequest, IAnswerOnComplete<string[]>
    {
    }
}
