/*
 * Gets the Galaxy Cash and Robopoint prices of the next garage slot, plus how many more can be
 * bought with Robopoints, as a GarageSlotCostAnswer. Execute answers straight from CacheDTO when
 * all three values are cached and otherwise queries the server through BaseService, and parsing
 * refills the cache.
 */
using Services.Web.Internal;
using Svelto.ServiceLayer;
using System;
using System.Runtime.CompilerServices;

namespace Services.Web
{
    internal readonly struct GarageSlotCostAnswer
    {
        public readonly uint costGC;
        public readonly uint costRP;
        public readonly uint leftToBuyForRP;

        public GarageSlotCostAnswer(uint costGC, uint costRP, uint leftToBuyForRP)
        {
            this.costGC = costGC;
            this.costRP = costRP;
            this.leftToBuyForRP = leftToBuyForRP;
        }
    }

    sealed class LoadGarageSlotCostRequest:BaseService, IServiceRequest, IAnswerOnComplete<GarageSlotCostAnswer>, ILoadGarageSlotCostRequest
    {
        public LoadGarageSlotCostRequest():base(StringCode.LOAD_GARAGE_SLOT_COST)
        {
            
        }

        public IServiceRequest SetAnswer(IServiceAnswer<GarageSlotCostAnswer> answer)
        {
            _answer = answer;
            return this;
        }

        public override void Execute()
        {
            uint? costGC = CacheDTO.garageSlotCostGC;
            uint? costRP = CacheDTO.garageSlotCostRP;
            uint? leftToBuy = CacheDTO.garageSlotLeftToBuyRP;

            // Cached answers are delivered synchronously inside Execute, and clearing any one of
            // the three cached values forces a server query.
            if (costGC.HasValue && costRP.HasValue && leftToBuy.HasValue)
            {
                IServiceAnswer<GarageSlotCostAnswer> answer = _answer as IServiceAnswer<GarageSlotCostAnswer>;
                answer.succeed(new GarageSlotCostAnswer(costGC.Value, costRP.Value, leftToBuy.Value));
            }
            else
            {
                base.Execute();
            }
        }

        protected override PlayerIOClient.Message SetupMessage()
        {
            return PlayerIOClient.Message.Create("LoadGarageSlotCost");
        }

        protected override void ParseData(PlayerIOClient.Message mex)
        {
            // The GC cost at index 0 is always read and cached.
            uint costGC = mex.GetUInt((uint)0);
            CacheDTO.garageSlotCostGC = costGC;

            //Check if the robopoint cost was in the response
            uint costRP = UInt32.MaxValue;
            uint leftToBuyRP = 0;
            // With only the GC cost in the reply, the answer gets UInt32.MaxValue and 0 and the
            // Robopoint values stay uncached, so the next Execute asks the server again unless
            // earlier replies cached them; for 500 alone the answer is 500, 4294967295, 0.
            if (mex.Count>2)
            {
                costRP = mex.GetUInt((uint)1);
                leftToBuyRP = mex.GetUInt((uint)2);
                CacheDTO.garageSlotCostRP = costRP;
                CacheDTO.garageSlotLeftToBuyRP = leftToBuyRP;
            }

            _onSuccessCallback = delegate ()
            {
                IServiceAnswer<GarageSlotCostAnswer> answer = _answer as IServiceAnswer<GarageSlotCostAnswer>;
                if (answer != null && answer.succeed != null)
                {
                    answer.succeed(new GarageSlotCostAnswer(costGC, costRP, leftToBuyRP));
                }
            };
        }
    }
}
