/*
 * Serves overclocker level data from the cache filled by DownloadOverclockerLevelDataRequest
 * instead of asking the server. Execute is overridden without calling the base, so no message is
 * built and ParseData is not reached through this path. The answer gets the result of
 * CopyCacheDTOData, and the task completes at once.
 */
using System;
using System.Collections.Generic;
using PlayerIOClient;
using Services.Web.Internal;

namespace Svelto.ServiceLayer
{
    internal sealed class LoadOverclockerLevelDataFromCacheRequest : Services.Web.BaseService, ILoadOverclockerLevelDataFromCacheRequest
    {
        /// <summary>
        /// These hide the base isDone and progress, and only TaskComplete sets them.
        /// </summary>
        public new bool isDone { get; private set; }

        public new float progress { get; private set; }

        private Action<bool> _onComplete;

        public LoadOverclockerLevelDataFromCacheRequest() : base(StringCode.DOWNLOAD_OVERCLOCKER_LEVEL_DATA) { }

        public Svelto.Tasks.IAbstractTask OnComplete(Action<bool> action)
        {
            _onComplete += action;

            return this;
        }

        public IServiceRequest SetAnswer(IServiceAnswer<Dictionary<uint, OverclockerLevelData>> answer)
        {
            _answer = answer;

            return this;
        }

        public override void Execute()
        {
            var answer = _answer as IServiceAnswer<Dictionary<uint, OverclockerLevelData>>;
            if (answer != null && answer.succeed != null)
            {
                answer.succeed.Invoke(DownloadOverclockerLevelDataRequest.CopyCacheDTOData());
            }

            // Completion fires even when no answer or succeed callback is set, and it always
            // passes true.
            TaskComplete();
        }

        protected override Message SetupMessage()
        {
            // This should never happen since execute is overridden.
            throw new InvalidOperationException("This should not happen");
        }

        protected override void ParseData(Message mex)
        {
            // This should never happen since execute is overridden.
            throw new InvalidOperationException("This should not happen");
        }

        private void TaskComplete()
        {
            isDone = true;
            progress = 1;

            if (_onComplete != null)
            {
                _onComplete(true);
            }
        }
    }
}
