using System;
using Svelto.ServiceLayer;

namespace SocialServiceLayer
{
    /// <summary>
    /// A failed social request's behaviour, carrying the social server's reason.
    /// </summary>
    class SocialServiceBehaviour : ServiceBehaviour
    {
        public SocialReasonCode ReasonCode { get; set; }

        public SocialServiceBehaviour(Enum errorCode) : base(errorCode)
        {
        }
    }
}
