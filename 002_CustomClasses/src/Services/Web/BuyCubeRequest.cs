/*
 * Buys a set of cubes: the injected ID-to-quantity map is sent as a count followed by ID and
 * quantity pairs, and the reply carries the new wallet and per-cube totals. Parsing writes the
 * wallet and totals straight into CacheDTO, then the success closure hands copies to the answer as
 * a BuyCubesResult.
 */
using System;
using PlayerIOClient;
using Services.Web.Internal;
using Svelto.ServiceLayer;
using System.Collections.Generic;

namespace Services.Web
{
    class BuyCubeRequest : BaseService, IServiceRequest, IAnswerOnComplete<BuyCubesResult>, IBuyCubeRequest, IServiceRequest<Dictionary<uint, uint>>
    {
        Dictionary<uint, uint> _cubeListToBuy;

        public BuyCubeRequest()
            : base(StringCode.BUY_CUBES)
        {

        }


        /// <summary>
        /// Copies the map so later changes by the caller do not alter what SetupMessage sends.
        /// </summary>
        public void Inject(Dictionary<uint, uint> dependency)
        {
            _cubeListToBuy = new Dictionary<uint, uint>(dependency);
        }


        public IServiceRequest SetAnswer(IServiceAnswer<BuyCubesResult> answer)
        {
            _answer = answer;
            return this;
        }


        protected override PlayerIOClient.Message SetupMessage()
        {
            PlayerIOClient.Message mex = PlayerIOClient.Message.Create("BuyCubes");
            // For {5: 2, 7: 1} the message holds 2, 5, 2, 7, 1, with pairs in dictionary
            // enumeration order.
            mex.Add((uint)_cubeListToBuy.Keys.Count);

            foreach (var entry in _cubeListToBuy)
            {
                mex.Add(entry.Key, entry.Value);
            }

            return mex;
        }

        protected override void ParseData(PlayerIOClient.Message mex)
        {
            Balance balance = new Balance();
            balance.softCurrency = mex.GetUInt(0);
            balance.hardCurrency = mex.GetUInt(1);
            CacheDTO.wallet = new uint[2] { balance.softCurrency, balance.hardCurrency };

            // The reply layout is soft currency, hard currency, type count N, then N ID and total
            // pairs starting at index 3; for 100, 20, 1, 5, 12 the wallet becomes 100 and 20 and
            // inventory[5] becomes 12.
            Int32 amountOfCubeTypes = (Int32)mex.GetUInt(2);
            if (CacheDTO.inventory == null)
                CacheDTO.inventory = new Dictionary<uint, uint>(amountOfCubeTypes);


            uint counter = 3;
            var newTotals = new Dictionary<uint, uint>();
            for (int i = 0; i < amountOfCubeTypes; i++)
            {
                uint cubeID = mex.GetUInt(counter++);
                uint cubeTotalAmount = mex.GetUInt(counter++);

                // Totals overwrite cached entries, and cube types absent from the reply keep their
                // cached amounts.
                CacheDTO.inventory[cubeID] = cubeTotalAmount;
                newTotals[cubeID] = cubeTotalAmount;
            }


            _onSuccessCallback = delegate ()
            {
                IServiceAnswer<BuyCubesResult> answer = _answer as IServiceAnswer<BuyCubesResult>;
                if (answer != null && answer.succeed != null)
                {
                    answer.succeed(new BuyCubesResult(new uint[2] { balance.softCurrency, balance.hardCurrency }, new Dictionary<uint, uint>(newTotals)));
                }
            };
        }
    }
}
