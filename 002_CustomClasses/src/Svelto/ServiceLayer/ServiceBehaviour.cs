using System;

namespace Svelto.ServiceLayer
{
    /// <summary>
    /// What a failed request shows and offers: the title and body of its error code, a main
    /// action (its retry by default) and an optional alternative. A failure that may be retried
    /// first reruns the main action, up to autoAttempts times, before the answer is told.
    /// </summary>
    public class ServiceBehaviour
    {
        public Action MainBehaviour;
        public string mainText;

        public Action Alternative { get; private set; }
        public string alternativeText { get; private set; }

        public Exception exceptionThrown;
        internal ReasonCode reasonID;
        public string serverReason;

        readonly Enum _errorCode;
        readonly int _autoAttempts;
        int _attempts;

        public ServiceBehaviour(Enum errorCode) : this(errorCode, "Retry", 0)
        {
        }

        public ServiceBehaviour(Enum errorCode, int autoAttempts) : this(errorCode, "Retry", autoAttempts)
        {
        }

        public ServiceBehaviour(Enum errorCode, string mainText, int autoAttempts)
        {
            _errorCode = errorCode;
            this.mainText = mainText;
            _autoAttempts = autoAttempts;
        }

        protected Enum errorCode
        {
            get { return _errorCode; }
        }

        public virtual string errorTitle
        {
            get { return StringTableBase<StringTable>.Instance.GetTitle(_errorCode); }
        }

        /// <summary>
        /// The body of the error code, its [REASON] token filled with the server's reason when
        /// there is one, else with the text of reasonID.
        /// </summary>
        public virtual string errorBody
        {
            get
            {
                string reason = serverReason ?? StringTableBase<StringTable>.Instance.GetReason(reasonID);

                return StringTableBase<StringTable>.Instance.GetBody(_errorCode).Replace("[REASON]", reason);
            }
        }

        public void SetAlternativeBehaviourAsCancel(Action alternative, string text)
        {
            Alternative = alternative;
            alternativeText = text;
        }

        public void SetAlternativeBehaviourAsQuit(Action alternative, string text)
        {
            Alternative = alternative;
            alternativeText = text;
        }

        public void RemoveAlternativeBehaviour()
        {
            Alternative = null;
            alternativeText = null;
        }

        public void Failed(Exception exception, IServiceFailedAnswer answer, bool retry)
        {
            exceptionThrown = exception;

            if (retry && _attempts < _autoAttempts && MainBehaviour != null)
            {
                _attempts++;
                MainBehaviour();
                return;
            }

            _attempts = 0;

            if (answer != null && answer.failed != null)
                answer.failed(this);
        }
    }
}
