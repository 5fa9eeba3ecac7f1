/*
 * Fetches the cube catalog through a Photon operation request and turns it into a dictionary from
 * CubeTypeID to Balance, which is kept in CacheDTO.catalog. Execute first checks
 * CacheDTO.cubeList. When cubeList is set, the answer and the completion handlers fire at once
 * with CacheDTO.catalog and no request goes out. Otherwise the base class sends the request and
 * ProcessResponse parses the reply. ClearCache sets cubeList back to null. Both paths set isDone
 * and progress before they notify the answer and then the OnComplete subscribers.
 */
using System;
using Svelto.Tasks;
using Services.Web.Internal;
using ExitGames.Client.Photon;
using System.Collections.Generic;

namespace Svelto.ServiceLayer
{
    internal sealed class GetCubeCatalogRequest : WebServicesStaticRequest, ILoadCubeCatalogRequest
    {
        public GetCubeCatalogRequest() : base(StringCode.LOAD_CATALOG, 0) { }

        //IServiceRequest

        public new bool isDone { get; private set; }

        public new float progress { get; private set; }

        public IServiceRequest SetAnswer(IServiceAnswer<LoadCubeCatalogResult> answer)
        {
            _answer = answer;

            return this;
        }

        public IAbstractTask OnComplete(Action<bool> action)
        {
            // Handlers accumulate, and every one added here is invoked with true when the task
            // completes.
            _onComplete += action;

            return this;
        }

        private event Action<bool> _onComplete;

        protected override byte OperationCode
        {
            get { return 4; }
        }

        protected override OperationRequest BuildOpRequest()
        {
            OperationRequest opRequest = new OperationRequest();
            // The request carries an empty parameter dictionary, so only the operation code
            // identifies it.
            opRequest.Parameters = new Dictionary<byte, Object>();
            opRequest.OperationCode = OperationCode;
            return opRequest;
        }

        public override void Execute()
        {
            if (CacheDTO.cubeList != null)
            {
                var answer = _answer as IServiceAnswer<LoadCubeCatalogResult>;
                isDone = true;
                progress = 1;

                if (answer != null && answer.succeed != null)
                {
                    answer.succeed(new LoadCubeCatalogResult(CacheDTO.catalog));
                }

                if (_onComplete != null)
                {
                    _onComplete.Invoke(true);
                }

                return;
            }
            
            base.Execute();
        }

        public void ClearCache()
        {
            CacheDTO.cubeList = null;
        }

        protected override void ProcessResponse(OperationResponse response)
        {
            var answer = _answer as IServiceAnswer<LoadCubeCatalogResult>;
            var catalog = new Dictionary<CubeTypeID, Balance>();

            //unpack the cube dictionary
            foreach(KeyValuePair<string, ExitGames.Client.Photon.Hashtable> entry in (Dictionary<string, ExitGames.Client.Photon.Hashtable>)response.Parameters[(byte)1])
            {
                // Parameter 1 must be a Dictionary<string, Hashtable>, or the cast above throws.
                // Each key is hex text parsed in base 16, so "1A" gives 26. Non-hex text throws
                // FormatException, and keys such as "1a" and "1A" both give 26, so the second one
                // makes Add throw.
                uint item = Convert.ToUInt32(entry.Key, 16);
                ExitGames.Client.Photon.Hashtable balanceDict = entry.Value;

                Balance balance = ParseNode(item, balanceDict);
                catalog.Add((CubeTypeID)item, balance);
            }

            isDone = true;
            progress = 1;

            // The cache gets a copy of the parsed dictionary, so later changes to the local
            // catalog do not reach it.
            CacheDTO.catalog = new Dictionary<CubeTypeID, Balance>(catalog);
            
            if (answer != null && answer.succeed != null)
            {
                answer.succeed(new LoadCubeCatalogResult(CacheDTO.catalog));
            }

            if (_onComplete != null)
            {
                _onComplete.Invoke(true);
            }
        }

        /// <summary>
        /// Reads the optional fields of one catalog entry, and any missing key keeps its default of
        /// 0 or false. The NonPurchasableWithGC value becomes the fourth Balance argument, and the
        /// fifth argument is always false.
        /// </summary>
        private Balance ParseNode(uint id, ExitGames.Client.Photon.Hashtable value)
        {
            uint softCost = 0;

            if (value.ContainsKey("sc"))
            {
                softCost = Convert.ToUInt32(value["sc"]);
            }

            uint hardCost = 0;

            if (value.ContainsKey("hc"))
            {
                hardCost = Convert.ToUInt32(value["hc"]);
            }

            bool hidden = false;

            if (value.ContainsKey("hidden"))
            {
                hidden = Convert.ToBoolean(value["hidden"]);
            }

            bool nonPhysical = false;

            if (value.ContainsKey("NonPurchasableWithGC"))
            {
                nonPhysical = Convert.ToBoolean(value["NonPurchasableWithGC"]);
            }

            return new Balance(softCost,
                               hardCost,
                               hidden,
                               nonPhysical,
                               false);
        }
    }
}
