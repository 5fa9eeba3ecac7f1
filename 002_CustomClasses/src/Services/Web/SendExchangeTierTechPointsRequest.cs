/*
 * Sends a tech points exchange to the server and, from the reply, refreshes the cached tech point
 * balances and hard currency before answering with an ExchangeTpServiceData. The soft currency is
 * carried over from the cached wallet, since the reply holds only hard currency. The stored
 * success callback answers, then sets isDone and progress and runs the completion handlers.
 */
using Svelto.IoC;
using Svelto.ServiceLayer;
using System;
using System.Collections.Generic;

namespace Services.Web
{
    sealed class SendExchangeTierTechPointsRequest : BaseService, ISendExchangeTierTechPointsRequest
    {
        [Inject(true)]
        public IServiceRequestFactory serviceFactory { private get; set; }

        public bool isDone { get; private set; }
        public float progress { get; private set; }

        private Dictionary<uint, uint> _techPointsTransactionData;
        event Action<bool> _onComplete;

        public SendExchangeTierTechPointsRequest() : base(StringCode.SAVE_TECHPOINTS)
        {
            _serviceBehaviour = new ServiceBehaviour(StringCode.SAVE_TECHPOINTS);
        }

        public void Inject(Dictionary<uint, uint> dependency)
        {
            _techPointsTransactionData = dependency;
        }

        public IServiceRequest SetAnswer(IServiceAnswer<ExchangeTpServiceData> answer)
        {
            this._answer = answer;
            return this;
        }

        public Svelto.Tasks.IAbstractTask OnComplete(Action<bool> action)
        {
            _onComplete += action;
            return this;
        }

        protected override PlayerIOClient.Message SetupMessage()
        {
            PlayerIOClient.Message request = PlayerIOClient.Message.Create("SaveTechPointsTransaction");
            // Layout is the pair count then each key and value, e.g. {1:10, 2:5} is sent as 2, 1,
            // 10, 2, 5.
            request.Add(_techPointsTransactionData.Count);

            foreach(var pair in _techPointsTransactionData)
            {
                request.Add(pair.Key);
                request.Add(pair.Value);
            }

            return request;
        }

        protected override void ParseData(PlayerIOClient.Message mex)
        {
            uint index = 0;
            // With two entries the parser reads indices 0 to 4 and returns 5, so hard currency, GC
            // spent and exchanged points come from 5, 6 and 7.
            index = TechPointsRequestParser.ParseTechPointMessage(mex, index, out Internal.CacheDTO.techPoints);

            Balance newBalance = new Balance();
            newBalance.softCurrency = Internal.CacheDTO.wallet[0];
            newBalance.hardCurrency = mex.GetUInt(index++);
            Internal.CacheDTO.wallet = new uint[] { newBalance.softCurrency, newBalance.hardCurrency };

            var data = new ExchangeTpServiceData();
            // Copied so the answer keeps this snapshot even if a later request changes the cached
            // dictionary.
            data.techPointBalance = new Dictionary<uint, uint>(Internal.CacheDTO.techPoints);
            data.balance = newBalance;
            data.gcSpent = mex.GetUInt(index++);
            data.tpExchanged = mex.GetUInt(index);

            _onSuccessCallback = () =>
            {
                var answer = _answer as IServiceAnswer<ExchangeTpServiceData>;
                if(answer != null && answer.succeed != null)
                    answer.succeed(data);

                isDone = true;
                progress = 1f;
                if(_onComplete != null)
                    _onComplete(true);
            };
        }
    }
}
