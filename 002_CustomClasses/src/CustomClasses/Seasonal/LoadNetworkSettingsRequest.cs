using System;
using CustomClasses.Networking;
using PlayerIOClient;
using Services.Web;
using Svelto.ServiceLayer;
using Svelto.Tasks;
using Utility;

namespace CustomClasses.Seasonal
{
    /// <summary>
    /// Service request that sends "LoadNetworkSettings" and writes the reply into the
    /// NetworkSettings statics in a fixed order. Each read advances the index, so the layout shifts
    /// when optional fields are absent. After a full parse it records the UTC time of receipt. The
    /// answer gets true on success or false on failure, while OnComplete always receives true.
    /// </summary>
    internal class LoadNetworkSettingsRequest : BaseService, ILoadNetworkSettingsRequest
    {
        private event Action<bool> _onComplete;

        public bool isDone { get; private set; }

        public float progress { get; private set; }

        public LoadNetworkSettingsRequest() : base(StringCode.LOAD_NETWORK_SETTINGS_ERROR) {}

        /// <summary>
        /// Remains DateTime.MinValue until the first complete parse.
        /// </summary>
        public static DateTime DateLastReceivedUtc = DateTime.MinValue;

        public IAbstractTask OnComplete(Action<bool> action)
        {
            _onComplete = (Action<bool>)Delegate.Combine(_onComplete, action);
            return this;
        }

        public IServiceRequest SetAnswer(IServiceAnswer<bool> answer)
        {
            _answer = answer;
            return this;
        }

        protected override void ParseData(Message mex)
        {
            // The index grows with each read. With PoorConnectionDisconnect true, TimeoutTime sits
            // at index 6; with it false, the three send-attempt fields are absent and TimeoutTime
            // sits at index 3.
            uint index = 0; //Keep track of message index

            try
            {
                // Fields are assigned one at a time, so an exception partway leaves earlier fields
                // updated and later ones at their old values.
                CustomClasses.Networking.NetworkSettings.ChatMaxCharCount = mex.GetInt(index++);
                CustomClasses.Networking.NetworkSettings.MaxConnectionAttempts = mex.GetInt(index++);
                CustomClasses.Networking.NetworkSettings.PoorConnectionDisconnect = mex.GetBoolean(index++);
                if (CustomClasses.Networking.NetworkSettings.PoorConnectionDisconnect)
                {
                    CustomClasses.Networking.NetworkSettings.MaxSendAttempts = mex.GetInt(index++);
                    CustomClasses.Networking.NetworkSettings.MaxAvgSendAttempts = mex.GetInt(index++);
                    CustomClasses.Networking.NetworkSettings.AvgSendAttemptsResilience = mex.GetInt(index++);
                }
                CustomClasses.Networking.NetworkSettings.TimeoutTime = mex.GetInt(index++);

                // Set only after every read has succeeded.
                DateLastReceivedUtc = DateTime.UtcNow; // Time of success

                _onSuccessCallback = () =>
                {
                    IServiceAnswer<bool> castedAnswer = _answer as IServiceAnswer<bool>;
                    castedAnswer?.succeed?.Invoke(true);
                };
            }
            catch (Exception e)
            {
                Utility.Console.LogError(new Exception("Error while loading network settings.", e));

                // A failure is reported through succeed with false rather than through a separate
                // failure path.
                _onSuccessCallback = () =>
                {
                    IServiceAnswer<bool> castedAnswer = _answer as IServiceAnswer<bool>;
                    castedAnswer?.succeed?.Invoke(false);
                };
            }

            isDone = true;
            progress = 1;

            // OnComplete receives true even when parsing failed.
            if (_onComplete != null)
                _onComplete(true);
        }

        protected override Message SetupMessage()
        {
            return Message.Create("LoadNetworkSettings");
        }
    }
}
