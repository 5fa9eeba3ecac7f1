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

        public override string errorTitle
        {
            get { return StringTableBase<SocialStringTable>.Instance.GetTitle(errorCode); }
        }

        /// <summary>
        /// The social texts have no [REASON] token: the reason follows the body on its own line.
        /// </summary>
        public override string errorBody
        {
            get { return StringTableBase<SocialStringTable>.Instance.GetBody(errorCode) + "\r\n" + (serverReason ?? StringTableBase<SocialStringTable>.Instance.GetReason(ReasonCode)); }
        }
    }
}
