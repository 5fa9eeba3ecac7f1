/*
 * Sends the alternative machine slot ids set through Inject to the server and handles the reply,
 * whose first integer is an answer code. A code of 0 counts as success. On success, if CacheDTO
 * already holds alt machine data, the selection is stored there with a ten-minute expiry. Inject
 * must be called before SetupMessage, because a null _ids throws there.
 */
using System;
using PlayerIOClient;
using Services.Web;
using Services.Web.Internal;
using Svelto.Tasks;

namespace Svelto.ServiceLayer {
    /// <summary>
    /// Concrete implementation of IConfirmAltMachineSelection service
    /// </summary>
    internal sealed class ConfirmAltMachineSelection : BaseService, IConfirmAltMachineSelection
    {
        /// <summary>
        /// The new keyword hides the base members, so code that reads isDone or progress through
        /// the BaseService type sees the base values, not these.
        /// </summary>
        public new bool   isDone    { get; private set; }
        public new float  progress  { get; private set; }

        public ConfirmAltMachineSelection() : base(StringCode.ALT_MACHINE_CONFIRM_ERROR) { }

        public IAbstractTask OnComplete(Action<bool> action)
        {
            // Handlers accumulate, and the method returns this so calls can be chained.
            _onComplete += action;
            return this;
        }

        private Action<bool> _onComplete;
        private int[]        _ids;
        public  void Inject(int[] dependency)
        {
            _ids = dependency;
        }

		protected override Message SetupMessage()
        {
            Message msg = Message.Create(WebServices.ConfirmAltMachineSelection);
            // The id count goes first, then each id, so ids {3, 7} are written as 2, 3, 7.
            msg.Add(_ids.Length);
            for (int i = 0; i < _ids.Length; i++)
				msg.Add(_ids[i]);
            return msg;
        }

        protected override void ParseData(Message mex)
        {
            int answerCode   =  mex.GetInt(0);
            bool success     = (answerCode == 0);
            
            if (success && CacheDTO.altMachineData != null)
            {
                // The cache holds a reference to the same array, not a copy.
                CacheDTO.altMachineData.selectedSlotIds     = _ids;
                CacheDTO.altMachineCacheExpire              = DateTime.UtcNow + TimeSpan.FromMinutes(10);
            }

            // The answer receives the raw code, so it is also called with a non-zero code.
            _onSuccessCallback = () => 
            {
                var answer = _answer as IServiceAnswer<int>;
                if(answer != null && answer.succeed != null)
                    answer.succeed(answerCode);
            };
			
			// Completion is signalled directly from ParseData rather than from inside
			// _onSuccessCallback, and _onComplete always receives true.
			TaskComplete();
		}
		
		private void TaskComplete()
        {			
			isDone = true;
			progress = 1;
			
			if(_onComplete != null)
                _onComplete(true);
		}

        public IServiceRequest SetAnswer(IServiceAnswer<int> answer)
        {
            _answer = answer;
            return this;
        }


    }
}
