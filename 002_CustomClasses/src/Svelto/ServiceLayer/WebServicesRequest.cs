/*
 * Base for operations sent over a Photon web-services connection. Execute asks the shared utility
 * for a connection, and InternalExecute sends the request the subclass builds. OnOpResponse then
 * checks the return code and hands successful responses to ProcessResponse. Connection failures,
 * send failures and error codes all end in OnFailed, and the first and last also record a reason
 * on _serviceBehaviour.
 */
using System;
using ExitGames.Client.Photon;

namespace Svelto.ServiceLayer
{
    internal abstract class WebServicesRequest
    {
        protected abstract byte OperationCode { get; }

        protected abstract void ProcessResponse(OperationResponse response);

        protected abstract OperationRequest BuildOpRequest();

        protected ServiceBehaviour _serviceBehaviour;

        public WebServicesRequest(StringCode errorCode, int autoAttempts)
        {
            _serviceBehaviour = new ServiceBehaviour(errorCode, autoAttempts);
            // The delegate binds the virtual Execute, so MainBehaviour runs a subclass's override.
            _serviceBehaviour.MainBehaviour = this.Execute;
        }

        public OperationRequest GetOperationRequest()
        {
            var opReq = this.BuildOpRequest();

            // Callers always get a non-null Parameters dictionary, even when BuildOpRequest leaves
            // it unset.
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
                // Codes -2 and -3 throw from the response callback instead of going through
                // OnFailed.
                case -3:
                case -2:
                    throw new Exception(response.DebugMessage);
            }

            // Parameter key 0 must be present for every other return code, errors included,
            // because this check runs before the error branch.
            if (!response.Parameters.ContainsKey((byte)0))
                throw new Exception("Web Services operation response did not contain a guid");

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
        }
    }
}
