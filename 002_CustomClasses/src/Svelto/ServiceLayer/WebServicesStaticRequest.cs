/*
 * Sends subclass-built operations over a Photon web-services connection. Execute obtains a
 * connection from the shared utility, InternalExecute sends the request, and OnOpResponse sorts
 * the return code, passing only success to ProcessResponse. Connection failures and error codes
 * record a reason on _serviceBehaviour. All failures go to OnFailed, which forwards to
 * _serviceBehaviour.Failed only when _answer has a failed callback.
 */
using System;
using ExitGames.Client.Photon;

namespace Svelto.ServiceLayer
{
    internal abstract class WebServicesStaticRequest
    {
        protected abstract byte OperationCode { get; }

        protected abstract void ProcessResponse(OperationResponse response);

        protected abstract OperationRequest BuildOpRequest();

        protected ServiceBehaviour _serviceBehaviour;
        /// <summary>
        /// Must be assigned before any failure arrives, since OnFailed reads its failed member.
        /// </summary>
        protected IServiceFailedAnswer _answer;

        public WebServicesStaticRequest(StringCode errorCode, int autoAttempts)
        {
            _serviceBehaviour = new ServiceBehaviour(errorCode, autoAttempts);
            _serviceBehaviour.MainBehaviour = this.Execute;
        }

        public OperationRequest GetOperationRequest()
        {
            var opReq = this.BuildOpRequest();

            // Guarantees the sender a non-null Parameters dictionary.
            if (opReq.Parameters == null)
                opReq.Parameters = new System.Collections.Generic.Dictionary<byte, object>();

            return opReq;
        }

        public virtual void Execute()
        {
            PhotonWebServicesUtility.Instance.QueryWebServicesService(InternalExecute,
                OnGetWebServicesConnectionFail);
        }

        private void InternalExecute(PhotonRequestWrapper connection)
        {
            connection.SendRequest(GetOperationRequest(),
                OnOpResponse,
                delegate(Exception exception)
                {
                    OnFailed(exception);
                });
        }

        private void OnGetWebServicesConnectionFail(Exception exception)
        {
            _serviceBehaviour.serverReason = "Could not connect to server";
            OnFailed(exception);
        }

        private void OnOpResponse(OperationResponse response)
        {
            switch (response.ReturnCode)
            {
                // Codes -2 and -3 throw from the response callback, other non-zero codes go
                // through OnErrorCode, and only zero reaches ProcessResponse.
                case -3:
                case -2:
                    throw new Exception(response.DebugMessage);
            }

            if (response.ReturnCode != 0)
            {
                OnErrorCode(response);
                return;
            }

            this.ProcessResponse(response);
        }

        private void OnErrorCode(OperationResponse response)
        {
            _serviceBehaviour.serverReason = response.DebugMessage;
            OnFailed(new Exception(response.DebugMessage));
        }

        private void OnFailed(Exception e)
        {
            // With a null failed callback, the failure is dropped without calling the behaviour.
            if (_answer.failed != null)
                _serviceBehaviour.Failed(e, _answer, false);
        }
    }
}
