/*
 * Pairs a success callback with a failure callback for service requests. Each constructor leaves
 * the callback it does not take as null, so code calling succeed or failed must check for null
 * first, as the request classes do.
 */
using System;

namespace Svelto.ServiceLayer {
    public class ServiceAnswer<Success> : IServiceFailedAnswer, IServiceAnswer<Success> {
        public Action<Success> succeed { get; private set; }

        public Action<ServiceBehaviour> failed { get; private set; }

        public ServiceAnswer(Action<Success> success, Action<ServiceBehaviour> fail) {
            succeed = success;
            failed = fail;
        }

        public ServiceAnswer(Action<Success> success) {
            succeed = success;
            failed = null;
        }

        public ServiceAnswer(Action<ServiceBehaviour> fail) {
            succeed = null;
            failed = fail;
        }
    }

    /// <summary>
    /// Variant for requests whose success carries no value; unlike the generic form it has no
    /// success-only constructor.
    /// </summary>
    public class ServiceAnswer : IServiceFailedAnswer, IServiceAnswer {
        public Action succeed { get; private set; }

        public Action<ServiceBehaviour> failed { get; private set; }

        public ServiceAnswer(Action success, Action<ServiceBehaviour> fail) {
            succeed = success;
            failed = fail;
        }

        public ServiceAnswer(Action<ServiceBehaviour> fail) {
            succeed = null;
            failed = fail;
        }
    }
}
