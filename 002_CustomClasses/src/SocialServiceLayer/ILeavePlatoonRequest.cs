using Svelto.ServiceLayer;

namespace SocialServiceLayer
{
    /// <summary>
    /// Leaves the current platoon; answers with the platoon the player is now in, if any.
    /// </summary>
    interface ILeavePlatoonRequest : IServiceRequest, IAnswerOnComplete<Platoon>
    {
    }
}
