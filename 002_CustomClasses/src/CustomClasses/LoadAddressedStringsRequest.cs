/*
 * Asks the server for the addressed-string table, parses the reply into an id-to-string dictionary
 * and submits it to AddressedStrings before reporting completion. The success answer set through
 * SetAnswer is not called during parsing; it is wrapped in _onSuccessCallback instead. OnComplete
 * listeners receive true once the dictionary has been submitted.
 */
using System;
using System.Collections.Generic;
using PlayerIOClient;
using Services.Web;
using Svelto.ServiceLayer;
using Svelto.Tasks;

namespace CustomClasses
{
    class LoadAddressedStringsRequest : BaseService, ILoadAddressedStringsRequest
    {
        public LoadAddressedStringsRequest() : base(StringCode.LOAD_ADDRESSED_STRS_ERROR) { }

        public bool isDone { get; private set; }

        public float progress { get; private set; }

        public IAbstractTask OnComplete(Action<bool> action)
        {
            _onComplete += action;
            return this;
        }

        public IServiceRequest SetAnswer(IServiceAnswer<Dictionary<int, string>> answer)
        {
            _answer = answer;
            return this;
        }

        protected override void ParseData(Message mex)
        {
            var addressedStringsDict = new Dictionary<int, string>();

            int dictEntryCount;
            uint idx                                             = 0;
            // The reply holds a count followed by that many id/string pairs. With a count of 2,
            // the code reads index 0, then 1 and 2, then 3 and 4.
            for (dictEntryCount                                  = mex.GetInt(idx++); dictEntryCount > 0; dictEntryCount--)
            {
                int    id = mex.GetInt(idx++);
                string s  = mex.GetString(idx++);

                // The first string for an id wins; later duplicates are logged and skipped.
                if (addressedStringsDict.ContainsKey(id))
                {
                    Utility.Console.LogError(string.Format("Addressed String at {0} is registered multiple times.", id));
                    continue;
                }
                addressedStringsDict[id] = s;
            }

            AddressedStrings.Submit(addressedStringsDict);
            _onSuccessCallback = () =>
            {
                var answer = _answer as IServiceAnswer<Dictionary<int, string>>;
                if (answer != null && answer.succeed != null)
                    answer.succeed(addressedStringsDict);
            };

            isDone   = true;
            progress = 1f;
            // Listeners added through OnComplete after this point are not called.
            if (_onComplete != null)
                _onComplete(true);
        }

        protected override Message SetupMessage()
        {
            return Message.Create("LoadAddrStrings");
        }

        private event Action<bool> _onComplete;
    }
}
