/*
 * Loads the tech tree layout with a Photon operation that carries no parameters, and turns each
 * server entry into a TechTreeNode keyed by CubeTypeID. The result is cached in CacheDTO.techTree
 * with no expiry: Execute answers from it whenever it is non-null. Only ClearCache forces the next
 * Execute through WebServicesStaticRequest. ProcessResponse builds the table, passing a grid map
 * to ParseNode so two nodes on the same cell are rejected. It then stores the table, marks the
 * request done, hands a copy to the answer and fires the completion listeners.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Services.Web.Internal;
using UnityEngine;

namespace Svelto.ServiceLayer {
    internal sealed class GetTechTreeLayoutRequest : WebServicesStaticRequest, IServiceRequest,
                                                     IAnswerOnComplete<Dictionary<CubeTypeID, TechTreeNode>>, ILoadTechTreeLayoutRequest {
        event Action<bool> _onComplete;

        public GetTechTreeLayoutRequest() : base(StringCode.LOAD_TECHTREE, 0) {}

        public IServiceRequest SetAnswer(IServiceAnswer<Dictionary<CubeTypeID, TechTreeNode>> answer) {
            _answer = answer;
            return this;
        }

        public Svelto.Tasks.IAbstractTask OnComplete(Action<bool> action) {
            _onComplete += action;
            return this;
        }

        public bool isDone {
            get; private set;
        }

        public float progress {
            get; private set;
        }

        protected override byte OperationCode => (byte) ClientMasterOperations.GET_TECHTREE;

        protected override OperationRequest BuildOpRequest() {
            OperationRequest request = new OperationRequest();
            request.Parameters      = new Dictionary<byte, object>();
            request.OperationCode   = OperationCode;

            return request;
        }

        public override void Execute() {
            // Cache
            if (CacheDTO.techTree != null) {
                IServiceAnswer<Dictionary<CubeTypeID, TechTreeNode>> answer = _answer as IServiceAnswer<Dictionary<CubeTypeID, TechTreeNode>>;
                if (answer != null && answer.succeed != null) {
                    // The answer receives a new Dictionary copied from the cache, so changing its
                    // keys leaves CacheDTO.techTree intact.
                    answer.succeed(new Dictionary<CubeTypeID, TechTreeNode>(CacheDTO.techTree));
                }

                isDone  = true;
                progress = 1;
                if (_onComplete != null) {
                    _onComplete(true);
                }
            }
            else {
                base.Execute();
            }
        }

        public void ClearCache() {
            CacheDTO.techTree = null;
        }

        protected override void ProcessResponse(OperationResponse response) {
            IServiceAnswer<Dictionary<CubeTypeID, TechTreeNode>> answer = _answer as IServiceAnswer<Dictionary<CubeTypeID, TechTreeNode>>;
            Dictionary<CubeTypeID, TechTreeNode> dictionary = new Dictionary<CubeTypeID, TechTreeNode>();
            var grid = new Dictionary<Int3, TechTreeNode>();
            // Parameters[1] must hold a Dictionary<string, Hashtable>; otherwise the cast throws
            // InvalidCastException.
            foreach (KeyValuePair<string, Hashtable> pair in (Dictionary<string, Hashtable>) response.Parameters[1]) {
                // Keys are hexadecimal, so "1A" becomes 26. Two spellings of one number, such as
                // "1A" and "01a", give the same id, and dictionary.Add then throws
                // ArgumentException.
                uint id = Convert.ToUInt32(pair.Key, 16);
                Hashtable value = pair.Value;

                TechTreeNode node = ParseNode(id, value, ref grid);
                dictionary.Add(node.id, node);
            }

            // Stored only after every node has parsed, so an exception from ParseNode leaves
            // CacheDTO.techTree as it was.
            CacheDTO.techTree = new Dictionary<CubeTypeID, TechTreeNode>(dictionary);
            isDone            = true;
            progress          = 1;
            if (answer != null && answer.succeed != null) {
                answer.succeed(new Dictionary<CubeTypeID, TechTreeNode>(CacheDTO.techTree));
            }

            if (_onComplete != null) {
                _onComplete(true);
            }
        }

        /// <summary>
        /// Fields absent from the Hashtable default to 0 or false.
        /// </summary>
        private TechTreeNode ParseNode(uint id, Hashtable value, ref Dictionary<Int3, TechTreeNode> layout) {
            TechTreeNode node = new TechTreeNode();

            node.id     = (CubeTypeID) id;
            node.tpCost = 0;
            if (value.ContainsKey("tp")) {
                node.tpCost = Convert.ToUInt32(value["tp"]);
            }

            // available is true only when availableTimeGMT lies in the future; readyTime then
            // converts that UTC moment onto the Unity realtime clock. Example: 90 seconds ahead
            // with realtimeSinceStartup at 100 gives readyTime 190. A past or missing time gives
            // 0.
            var availableTime = DateTime.UtcNow;
            var available = false;
            if (value.ContainsKey("availableTimeGMT")) {
                availableTime = Convert.ToDateTime(value["availableTimeGMT"]);
                if (availableTime > DateTime.UtcNow) {
                    available = true;
                }
            }

            if (available) {
                TimeSpan waitingTime = availableTime - DateTime.UtcNow;
                node.readyTime = Time.realtimeSinceStartup + (float) waitingTime.TotalSeconds;
            }
            else {
                node.readyTime = 0f;
            }

            int x = 0, y = 0;
            if (value.ContainsKey("x")) {
                x = Convert.ToInt32(value["x"]);
            }
            if (value.ContainsKey("y")) {
                y = Convert.ToInt32(value["y"]);
            }

            // Position (0,0), which includes both coordinates missing, marks a default node kept
            // off the grid, so any number of default nodes may exist.
            if (x == 0 && y == 0) {
                node.isDefault = true;
            }
            else {
                node.isDefault = false;
                node.gridLoc   = new Int3(x, y, 0);
                TechTreeNode typeCheck;
                // Two non-default nodes on one cell throw TechTreeLayoutException naming both ids
                // and the cell, which aborts the whole response.
                if (layout.TryGetValue(node.gridLoc, out typeCheck)) {
                    throw new TechTreeLayoutException("Duplicate entries " + node.id + " and " + typeCheck.id + " in the Tech Tree layout at " +
                                                      node.gridLoc.x + " " + node.gridLoc.y);
                }

                layout.Add(node.gridLoc, node);
            }

            node.techPointsTier = 0;
            if (value.ContainsKey("tier")) {
                node.techPointsTier = Convert.ToUInt32(value["tier"]);
            }

            node.minPlayerLevel = 0;
            if (value.ContainsKey("MinPlayerLevel")) {
                node.minPlayerLevel = Convert.ToUInt32(value["MinPlayerLevel"]);
            }
            return node;
        }
    }
}
