using Svelto.ServiceLayer;

namespace SocialServiceLayer
{
    interface ISocialRequestFactory : IServiceRequestFactory
    {
    }
}
