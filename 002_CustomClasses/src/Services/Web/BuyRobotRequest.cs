/*
 * Buys a robot from the shop by sending the injected item index, then reads the new wallet, a slot
 * value, a robot value and the cubes granted. The wallet and current garage slot are written to
 * CacheDTO at parse time, and the success closure clears the cached garage data response and
 * passes a BuyRobotResponse.
 */
using System.Collections.Generic;
using Services.Web.Internal;
using PlayerIOClient;
using Svelto.ServiceLayer;

namespace Services.Web
{
    class BuyRobotRequest:BaseService, IServiceRequest, IAnswerOnComplete<BuyRobotResponse>, IBuyRobotRequest, IServiceRequest<uint>
    {
        public uint itemIndex { get; private set; }

        public BuyRobotRequest():base(StringCode.ROBOTSHOP_PURCHASE, 0)
        {

        }

        public void Inject(uint _itemIndex)
        {
            itemIndex = _itemIndex;
        }

        public IServiceRequest SetAnswer(IServiceAnswer<BuyRobotResponse> answer)
        {
            _answer = answer;
            return this;
        }


        protected override PlayerIOClient.Message SetupMessage()
        {
            PlayerIOClient.Message mex = PlayerIOClient.Message.Create(WebServices.PurchaseRobot);
            mex.Add(itemIndex);
            return mex;
        }

        protected override void ParseData(PlayerIOClient.Message mex)
        {
            Balance b = new Balance();
            uint mexCounter = 0;

            // The layout is soft, hard, slot value, robot value, cube count N, then N ID and
            // amount pairs; 10, 5, 2, 7, 1, 42, 3 yields one cube 42 with amount 3.
            b.softCurrency = mex.GetUInt(mexCounter++);
            b.hardCurrency = mex.GetUInt(mexCounter++);
            CacheDTO.wallet = new uint[2] { b.softCurrency, b.hardCurrency };

            uint slotNewBalance = mex.GetUInt(mexCounter++);
            uint robotNewBalance = mex.GetUInt(mexCounter++);

            Dictionary<uint, uint> cubesPurchased = new Dictionary<uint, uint>();
            uint cubesSize = mex.GetUInt(mexCounter++);
            for (int i = 0; i < cubesSize; i++)
            {
                uint cubeID = mex.GetUInt(mexCounter++);
                uint cubeAmount = mex.GetUInt(mexCounter++);

                // A repeated cube ID makes Add throw and aborts parsing.
                cubesPurchased.Add(cubeID, cubeAmount);
            }

            // The cached current slot becomes a one-element array holding the reply's slot value.
            CacheDTO.currentGarageSlot = new uint[1] { slotNewBalance };
            BuyRobotResponse response = new BuyRobotResponse(slotNewBalance, robotNewBalance, cubesPurchased);

            _onSuccessCallback = delegate()
            {
                IServiceAnswer<BuyRobotResponse> answer = _answer as IServiceAnswer<BuyRobotResponse>;
                if (answer != null && answer.succeed != null)
                {
                    CacheDTO.garageDataResponse = null;
                    answer.succeed(response);
                }
            };
        }
    }
}
