/*
 * Loads per-tier limits with a parameterless Photon operation and caches them in CacheDTO as five
 * parallel lists: rating, maximum CPU, required CPU, display text and fusion shield value. Execute
 * treats the data as cached whenever CacheDTO.tierDataRating is non-null, with no expiry, and
 * builds the answer from all five lists. ClearCache nulls just that one list, which is enough to
 * make the next Execute fetch again. ProcessResponse orders the server entries by numeric key
 * through DictionaryComparer before filling the lists, so list index follows tier number.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Services.Web.Internal;

namespace Svelto.ServiceLayer {
    internal sealed class GetTierDataRequest : WebServicesStaticRequest, IServiceRequest, IAnswerOnComplete<LoadTierDataResponse>,
                                               ILoadTierDataRequest {
        event Action<bool> _onComplete;

        public GetTierDataRequest() : base(StringCode.LOAD_TIER_DATA, 0) {}

        public IServiceRequest SetAnswer(IServiceAnswer<LoadTierDataResponse> answer) {
            _answer = answer;
            return this;
        }

        public Svelto.Tasks.IAbstractTask OnComplete(Action<bool> action) {
            _onComplete += action;
            return this;
        }

        public bool isDone {
            get;
            private set;
        }

        public float progress {
            get;
            private set;
        }

        protected override byte OperationCode => (byte) ClientMasterOperations.LIST_TIER_POWER_LEVELS;

        protected override OperationRequest BuildOpRequest() {
            OperationRequest request = new OperationRequest();
            request.Parameters    = new Dictionary<byte, object>();
            request.OperationCode = OperationCode;

            return request;
        }

        public override void Execute() {
            // Cache
            if (CacheDTO.tierDataRating != null) {
                IServiceAnswer<LoadTierDataResponse> answer = _answer as IServiceAnswer<LoadTierDataResponse>;
                // Completion state is set before the answer runs, so an answer handler already
                // sees isDone true and progress 1.
                isDone  = true;
                progress = 1;
                if (answer != null && answer.succeed != null) {
                    answer.succeed(new LoadTierDataResponse(CacheDTO.tierDataRating,
                                                            CacheDTO.tierDataCPU,
                                                            CacheDTO.tierDataMinCPU,
                                                            CacheDTO.tierDataPretty,
                                                            CacheDTO.tierDataFusionShieldHPS));
                }

                if (_onComplete != null) {
                    _onComplete(true);
                }
            }
            else {
                base.Execute();
            }
        }

        public void ClearCache() {
            CacheDTO.tierDataRating = null;
        }

        protected override void ProcessResponse(OperationResponse response) {
            IServiceAnswer<LoadTierDataResponse> answer = _answer as IServiceAnswer<LoadTierDataResponse>;

            List<float>  ratingList = new List<float>();
            List<uint>   cpuList    = new List<uint>();
            List<uint>   minCPUList = new List<uint>();
            List<string> prettyList = new List<string>();
            List<uint>   fusionShieldHPSList = new List<uint>();

            // Sorting by key number gives tier order: keys "0", "2" and "10" yield indexes 0, 1
            // and 2, where plain string order would put "10" before "2". Keys that compare equal,
            // such as "1" and "01", make the SortedDictionary constructor throw ArgumentException.
            // A non-numeric key throws FormatException from the comparer.
            SortedDictionary<string, Hashtable> sorteddict = new SortedDictionary<string, Hashtable>(
                (Dictionary<string, Hashtable>)response.Parameters[1],
                new DictionaryComparer());

            foreach (KeyValuePair<string, Hashtable> pair in sorteddict) {
                Hashtable value = pair.Value;

                // Every missing field falls back to 0 or an empty string, so each entry still adds
                // exactly one item per list and index k stays aligned across all five lists.
                float ranking = 0f;
                if (value.ContainsKey("MaxRobotRanking")) {
                    ranking = (float) Convert.ToDouble(value["MaxRobotRanking"]);
                }

                uint maxCPU = 0;
                if (value.ContainsKey("MaxCPU")) {
                    maxCPU = Convert.ToUInt32(value["MaxCPU"]);
                }

                uint requiredCPU = 0;
                if (value.ContainsKey("RequiredCPU")) {
                    requiredCPU = Convert.ToUInt32(value["RequiredCPU"]);
                }

                string pretty = string.Empty;
                if (value.ContainsKey("Pretty")) {
                    pretty = Convert.ToString(value["Pretty"]);
                }

                uint fusionshieldHPS = 0;
                if (value.ContainsKey("FusionShieldHPS")) {
                    fusionshieldHPS = Convert.ToUInt32(value["FusionShieldHPS"]);
                }

                ratingList.Add(ranking);
                cpuList.Add(maxCPU);
                minCPUList.Add(requiredCPU);
                prettyList.Add(pretty);
                fusionShieldHPSList.Add(fusionshieldHPS);
            }

            // All five lists are replaced together. The rating list is the one Execute checks to
            // decide whether data is cached.
            CacheDTO.tierDataRating    = ratingList;
            CacheDTO.tierDataCPU       = cpuList;
            CacheDTO.tierDataMinCPU    = minCPUList;
            CacheDTO.tierDataPretty    = prettyList;
            CacheDTO.tierDataFusionShieldHPS    = fusionShieldHPSList;
            isDone                     = true;
            progress                   = 1;
            if (answer != null && answer.succeed != null) {
                answer.succeed(new LoadTierDataResponse(CacheDTO.tierDataRating,
                                                        CacheDTO.tierDataCPU,
                                                        CacheDTO.tierDataMinCPU,
                                                        CacheDTO.tierDataPretty,
                                                        CacheDTO.tierDataFusionShieldHPS));
            }

            if (_onComplete != null) {
                _onComplete(true);
            }
        }

        /// <summary>
        /// Compares keys as integers by subtraction: "2" against "10" gives -8, so 2 sorts first.
        /// </summary>
        class DictionaryComparer : IComparer<string> {
            public int Compare(string x, string y) {
                int xInt = Convert.ToInt32(x);
                int yInt = Convert.ToInt32(y);
                return xInt - yInt;
            }
        }
    }
}
