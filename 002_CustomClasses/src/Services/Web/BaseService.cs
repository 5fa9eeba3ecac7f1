/*
 * Shared request pipeline for web service calls: a subclass supplies the outgoing message in
 * SetupMessage and reads the reply in ParseData, usually storing a closure in _onSuccessCallback.
 * Execute builds the message, asks PlayerIOUtility for a web service connection, registers a
 * listener for the message's type and sends it. A reply of the same type is parsed and then the
 * success closure runs. Any other reply type, or an exception along the way, sets a reason code
 * and retry or quit options on the ServiceBehaviour and reports through OnFailed on the main
 * thread.
 */
using System;
using PlayerIOClient;
using Svelto.ServiceLayer;
using UnityEngine;

namespace Services.Web
{
    public abstract class BaseService
    {
        /// <summary>
        /// Holds the subclass's typed answer under its failure-only interface; success closures
        /// cast it back to the typed answer, and failures hand it to ServiceBehaviour.Failed.
        /// </summary>
        protected IServiceFailedAnswer _answer;
        protected ServiceBehaviour _serviceBehaviour;

        /// <summary>
        /// Left for ParseData to set; InternalOnServiceReturn invokes it after parsing, and a null
        /// value means no success notice is sent.
        /// </summary>
        protected Action _onSuccessCallback;

        private string _service;
        private WebServiceConnection _connection;
        private Message _mex;

        protected abstract Message SetupMessage();

        protected abstract void ParseData(Message mex);

        /// <summary>
        /// MainBehaviour is pointed at InternalExecute, so whatever runs the main behaviour
        /// restarts from SetupMessage; the alternative starts as a no-op Cancel that later failure
        /// paths may replace with Quit.
        /// </summary>
        protected BaseService(Enum errorCode)
        {
            _serviceBehaviour = new ServiceBehaviour(errorCode);
            _serviceBehaviour.SetAlternativeBehaviourAsCancel(delegate() { }, "Cancel");
            _serviceBehaviour.MainBehaviour = InternalExecute;
        }

        /// <summary>
        /// Same wiring, with the attempt count passed through to ServiceBehaviour.
        /// </summary>
        protected BaseService(Enum errorCode, int autoAttempts)
        {
            _serviceBehaviour = new ServiceBehaviour(errorCode, autoAttempts);
            _serviceBehaviour.SetAlternativeBehaviourAsCancel(delegate() { }, "Cancel");
            _serviceBehaviour.MainBehaviour = InternalExecute;
        }

        /// <summary>
        /// Leaves _serviceBehaviour null, so a subclass using this constructor must assign one
        /// itself before any failure path dereferences it.
        /// </summary>
        protected BaseService()
        {
        }

        /// <summary>
        /// Overridden in this document to answer from a cache or to register a Steam callback
        /// first; calling base.Execute starts the network sequence.
        /// </summary>
        public virtual void Execute()
        {
            InternalExecute();
        }

        void InternalExecute()
        {
            try
            {
                // A throw from SetupMessage stops here with no network traffic and offers only
                // Quit, since there is no message to resend.
                _mex = SetupMessage();
            }
            catch (Exception e)
            {
                _serviceBehaviour.reasonID = ReasonCode.MESSAGE_SETUP_ERROR;
                _serviceBehaviour.SetAlternativeBehaviourAsQuit(QuitManager.Quit, "Quit");
                _connection = null;
                OnFailed(e);
                return;
            }

            // Connection failures take the retry flag supplied by PlayerIOUtility instead of a
            // fixed one.
            PlayerIOUtility.Instance.QueryWebService(
                OnSessionCreated,
                delegate (Exception e, bool retry)
                {
                    _serviceBehaviour.reasonID = ReasonCode.IMPOSSIBLE_TO_JOIN_ROOM;
                    OnFailed(e, retry);
                }
            );
        }

        void OnSessionCreated(WebServiceConnection connection)
        {
            try
            {
                // The sent message's type doubles as the reply type to listen for, and the
                // listener is added before Send so the reply has a handler waiting when it
                // arrives.
                _service = _mex.Type;
                _connection = connection;
                
                _connection.AddMessageListener(
                    new[] { _service },
                    OnServiceReturn
                );

                _connection.Send(_mex,
                    delegate (Exception e)
                    {
                        // A reported send error is offered as retryable.
                        _serviceBehaviour.reasonID = ReasonCode.CLIENT_HAS_BEEN_DISCONNECTED;
                        OnFailedRetry(e);
                    }
                );
            }
            catch (Exception e)
            {
                // A throw while registering or sending, as opposed to a reported send error, is
                // treated as a setup fault with only Quit offered.
                _serviceBehaviour.reasonID = ReasonCode.MESSAGE_NOT_CORRECTLY_SETUP;
                _serviceBehaviour.SetAlternativeBehaviourAsQuit(QuitManager.Quit, "Quit");
                _connection = null;
                OnFailed(e);
            }
        }

        /// <summary>
        /// Catches anything escaping the reply handling, including throws inside OnFailed, and only
        /// logs it with the class name and service type, so the connection's dispatcher never sees
        /// the exception.
        /// </summary>
        void OnServiceReturn(object sender, Message mex)
        {
            try
            {
                InternalOnServiceReturn(sender, mex);
            }
            catch (Exception e)
            {
                Utility.Console.LogError(new Exception("[" + (GetType().Name) + "] OnServiceReturn failure for " + _service, e));
            }
        }

        void InternalOnServiceReturn (object sender, Message mex)
        { 
            // The connection is released on any reply, matching or not.
            _connection = null;

            if (mex.Type == _service)
            {
                // ServiceTryCatch receives ParseData, the success step and a handler that reports
                // DATA_CORRUPTED with Quit; a throw inside the success closure itself is caught
                // locally as SUCCESS_FUNCTION_FAILED.
                ServiceTryCatch.TryCatch(this,
                    delegate()
                    {
                        ParseData(mex);
                    },
                    delegate ()
                    {
                        if (_onSuccessCallback != null)
                        {
                            try
                            {
                                _onSuccessCallback();
                            }
                            catch (Exception e)
                            {
                                _serviceBehaviour.reasonID = ReasonCode.SUCCESS_FUNCTION_FAILED;
                                _serviceBehaviour.SetAlternativeBehaviourAsQuit(QuitManager.Quit, "Quit");
                                OnFailed(e);
                            }
                        }
                    },
                    delegate (Exception e)
                    {
                        _serviceBehaviour.reasonID = ReasonCode.DATA_CORRUPTED;
                        _serviceBehaviour.SetAlternativeBehaviourAsQuit(QuitManager.Quit, "Quit");

                        OnFailed(e);
                    }
                );
            }
            else
            {
                // Error replies carry their text at index 0, which is kept as the server reason
                // and used as the exception message.
                _serviceBehaviour.serverReason = mex.GetString(0);

                switch (mex.Type)
                {
                    // Plain service errors are retryable.
                    case "ServiceError":
                        OnFailedRetry(
                            new WebServerException(
                                mex.GetString(0)
                            )
                        );
                        break;
                    // Fatal errors flag the application as quitting, make Quit the only offered
                    // action and remove the alternative.
                    case "ServiceErrorQuitApplication":
                        PlayerIOUtility.Instance.quittingApplication = true;
                        _serviceBehaviour.MainBehaviour = QuitManager.Quit;
                        _serviceBehaviour.mainText = "Quit";
                        _serviceBehaviour.RemoveAlternativeBehaviour();
                        OnFailed(
                            new WebServerException(
                                mex.GetString(0)
                            )
                        );
                        break;
                    // Unknown reply types count as corrupted data with a Quit alternative.
                    default:
                        _serviceBehaviour.SetAlternativeBehaviourAsQuit(QuitManager.Quit, "Quit");
                        _serviceBehaviour.reasonID = ReasonCode.DATA_CORRUPTED;
                        OnFailed(
                            new WebServerException(
                                mex.GetString(0)
                            )
                        );
                        break;
                }
            }
        }

        void OnFailed(Exception e)
        {
            OnFailed(e, false);
        }

        void OnFailedRetry(Exception e)
        {
            OnFailed(e, true);
        }

        /// <summary>
        /// The connection reference is dropped at once, and logging and Failed are pushed through
        /// MainThreadCaller so they run on the main thread wherever the failure came from.
        /// </summary>
        void OnFailed(Exception e, bool retry)
        {
            _connection = null;

            MainThreadCaller.Instance.PushAction(delegate()
            {
				Utility.Console.LogError(_serviceBehaviour.errorTitle + " " + _serviceBehaviour.errorBody);
				Utility.Console.LogError(e.Message);
				Utility.Console.LogError("stack: " + e.StackTrace);

                _serviceBehaviour.Failed(e, _answer, retry);
            });
        }
    }
}
