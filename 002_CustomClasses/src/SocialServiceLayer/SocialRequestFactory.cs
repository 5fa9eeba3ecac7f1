using Svelto.ServiceLayer;

namespace SocialServiceLayer
{
    /// <summary>
    /// The social server's requests. No request class of the social server is part of the
    /// client code here, so the table has no relations.
    /// </summary>
    class SocialRequestFactory : ServiceRequestFactory, ISocialRequestFactory
    {
    }
}
