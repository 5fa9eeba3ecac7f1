using Services.Web.Internal;
using Svelto.ServiceLayer;
using System;
using Svelto.Tasks;
using PlayerIOClient;

namespace Services.Web
{
    /// <summary>
    /// Loads the alternate-robot setting and keeps it in CacheDTO for five minutes.
    /// </summary>
    internal sealed class LoadAltMachineSelectionRequest : BaseService, ILoadAltMachineSelectionRequest
    {
        private Action<bool> _onComplete;

        public bool isDone { get; private set; }
        public float progress { get; private set; }

        public LoadAltMachineSelectionRequest() : base(StringCode.ALT_MACHINE_LOAD_ERROR)
        {

        }

        public IAbstractTask OnComplete(Action<bool> action)
        {
            // Handlers accumulate; each one registered is called when the task completes.
            this._onComplete += action;
            return this;
        }

        protected override Message SetupMessage()
        {
            return Message.Create(WebServices.LoadAltMachineSelection);
        }

        public override void Execute()
        {
            // A fresh cache answers synchronously and completes the task without a server call.
            if (CacheDTO.altMachineData != null && CacheDTO.altMachineCacheExpire > DateTime.UtcNow)
            {
                this.SuccessCallback(CacheDTO.altMachineData);
                this.TaskComplete();
                return;
            }

            base.Execute();
        }

        protected override void ParseData(Message mex)
        {
            // Layout: index 0 is the enabled flag, index 1 the id count, then that many ints. For
            // example [true, 2, 7, 9] gives ids {7, 9}.
            bool enabled = mex.GetBoolean(0);

            AltMachineSelectionData data;

            if (enabled)
            {
                uint idx = 1;
                int idCount = mex.GetInt(idx++);
                int[] ids = new int[idCount];
                for (int i = 0; i < idCount; i++)
                {
                    ids[i] = mex.GetInt(idx++);
                }
                data = new AltMachineSelectionData(enabled, ids);
            }
            else
            {
                // When disabled nothing after index 0 is read, and the slot ids stay null.
                data = new AltMachineSelectionData(false, null);
            }

            CacheDTO.altMachineData = data;
            CacheDTO.altMachineCacheExpire = DateTime.UtcNow;
            // Expiry is five minutes after parsing, checked in UTC by Execute.
            CacheDTO.altMachineCacheExpire += TimeSpan.FromMinutes(5);

            this.SetupSuccessCallback(data);
            this.TaskComplete();
        }

        private void SetupSuccessCallback(AltMachineSelectionData data)
        {
            // On the server path the answer is stored for later, not invoked here.
            this._onSuccessCallback = () =>
            {
                this.SuccessCallback(data);
            };
        }

        private void SuccessCallback(AltMachineSelectionData data)
        {
            var answerWithData = _answer as IServiceAnswer<AltMachineSelectionData>;
            // Nothing is called when no typed answer or success handler was set.
            if (answerWithData != null && answerWithData.succeed != null)
            {
                answerWithData.succeed(data);
            }
        }

        private void TaskComplete()
        {
            this.isDone = true;
            // Completion always reports true, on both the cached path and the server path.
            this.progress = 1f;
            if (this._onComplete != null)
            {
                this._onComplete(true);
            }
        }

        public IServiceRequest SetAnswer(IServiceAnswer<AltMachineSelectionData> answer)
        {
            this._answer = answer;
            return this;
        }
    }
}
