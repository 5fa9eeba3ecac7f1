/*
 * Loads load-balancing data: lists of robot IDs per lobby tier and a megabot rank split value.
 * Execute answers from CacheDTO.loadBalancingData when it is set and otherwise sends
 * LoadLoadBalancingData. ParseData fills the cache object directly from the reply. It then sets a
 * callback that answers with a new response wrapping the cached data.
 */
using System.Collections.Generic;
using PlayerIOClient;
using Svelto.ServiceLayer;
using Services.Web.Internal;
using Utility;

namespace Services.Web
{
    internal sealed class LoadLoadBalancingDataRequest : BaseService, IServiceRequest,
        IAnswerOnComplete<LoadLoadBalancingDataResponse>, ILoadLoadBalancingDataRequest
    {
        public LoadLoadBalancingDataRequest() : base(StringCode.LOAD_LOADBALANCING)
        {
        }

        public IServiceRequest SetAnswer(IServiceAnswer<LoadLoadBalancingDataResponse> answer)
        {
            _answer = answer;
            return this;
        }

        public override void Execute()
        {
            if (CacheDTO.loadBalancingData == null)
            {
                base.Execute();
                return;
            }

            // The cached branch expects an answer to have been set.
            var answer = _answer as IServiceAnswer<LoadLoadBalancingDataResponse>;
            answer.succeed(new LoadLoadBalancingDataResponse(CacheDTO.loadBalancingData));
        }

        protected override Message SetupMessage()
        {
            return Message.Create("LoadLoadBalancingData");
        }

        protected override void ParseData(Message message)
        {
            // The reply is parsed straight into the cache object, which both the cached and the
            // fetched answers wrap.
            CacheDTO.loadBalancingData = new LoadLoadBalancingDataResponse();

            uint index = 0;
            int numHeroTiers = message.GetInt(index++);
            CacheDTO.loadBalancingData.lobbyTierMap = new Dictionary<uint, List<uint>>(numHeroTiers);
            // Each tier is a length followed by that many robot IDs. Tiers are keyed from 1, so
            // the first list read becomes tier 1, and the preset capacities match the counts just
            // read.
            for (int i = 0; i < numHeroTiers; i++)
            {              
                int arrayLength = message.GetInt(index++);
                var robotList = new List<uint>(arrayLength);
                for (int j = 0; j < arrayLength; j++)
                {
                    uint robotId = message.GetUInt(index++);
                    robotList.Add(robotId);
                }

                CacheDTO.loadBalancingData.lobbyTierMap.Add((uint)(i + 1), robotList);
            }

            // The split value is the last field, read at the position just after the final tier
            // list.
            CacheDTO.loadBalancingData.megabotRobotRankSplit = message.GetFloat(index);

            _onSuccessCallback = delegate
            {
                var answer = _answer as IServiceAnswer<LoadLoadBalancingDataResponse>;
                if (answer != null && answer.succeed != null)
                {
                    answer.succeed(new LoadLoadBalancingDataResponse(CacheDTO.loadBalancingData));
                }
            };
        }
    }
}
