/*
 * Buys one more garage slot with Galaxy Cash or, after UseRobopointMethod, with Robopoints,
 * choosing the message type accordingly. The reply's soft and hard currency and the new slot name
 * update CacheDTO at parse time, a blank slot is added, and the answer receives a
 * BuyGarageSlotResponse.
 */
using Services.Web.Internal;
using Svelto.ServiceLayer;

namespace Services.Web
{
    sealed class BuyGarageSlotRequest : BaseService, IServiceRequest, IAnswerOnComplete<BuyGarageSlotResponse>, IBuyGarageSlotRequest
    {
        public bool _robopointMethod = false;

        public BuyGarageSlotRequest() : base(StringCode.BUY_GARAGE_SLOT, 0)
        {

        }

        public IServiceRequest SetAnswer(IServiceAnswer<BuyGarageSlotResponse> answer)
        {
            _answer = answer;
            return this;
        }

        public void UseRobopointMethod()
        {
            _robopointMethod = true;
        }

        protected override PlayerIOClient.Message SetupMessage()
        {
            if(_robopointMethod)
                return PlayerIOClient.Message.Create(WebServices.BuyGarageSlotRP);
            else
                return PlayerIOClient.Message.Create(WebServices.BuyGarageSlotGC);
        }

        protected override void ParseData(PlayerIOClient.Message mex)
        {
            Balance b = new Balance();

            b.softCurrency = mex.GetUInt(0);
            b.hardCurrency = mex.GetUInt(1);
            CacheDTO.wallet = new uint[2] { b.softCurrency, b.hardCurrency };

            // The new slot's index is the current slot count: with slots 0, 1 and 2 cached, it is
            // 3.
            uint garageIndex = (uint)CacheDTO.garageSlots.Count;
            BuyGarageSlotResponse response = new BuyGarageSlotResponse();
            response.garageIndex = garageIndex;
            response.newBalance = new uint[] { b.softCurrency, b.hardCurrency };
            response.newGarageSlotName = mex.GetString(2);

            GarageSlotData newSlot = new GarageSlotData();
            newSlot.name = response.newGarageSlotName;
            // The slot starts with an empty machine model.
            newSlot.machineModel = new MachineModel();

            CacheDTO.garageSlots[garageIndex] = newSlot;

            _onSuccessCallback = delegate ()
            {
                IServiceAnswer<BuyGarageSlotResponse> answer = _answer as IServiceAnswer<BuyGarageSlotResponse>;
                if (answer != null && answer.succeed != null)
                {
                    CacheDTO.garageDataResponse = null;
                    answer.succeed(response);
                }
            };

            // Clearing the GC cost makes LoadGarageSlotCostRequest.Execute query the server again
            // instead of serving the old cost; this happens at parse time, before the success
            // closure runs.
            CacheDTO.garageSlotCostGC = null;
        }
    }
}
