/*
 * Groups the child PathNode objects into one path for the AI manager. On Start it registers with
 * the manager, collects the nodes, gives each a back-reference to this controller, and picks a
 * random starting node if none is assigned.
 */
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
    public sealed class PathController : MonoBehaviour
    {
        public PathNode StartingNode;

        // Whether AIs should stick to the path as much as possible
        public bool IsLargePath;

        [Inject(true)]
        internal AIManager aiManager { private get; set; }

        public PathNode[] nodes { get; private set; }


        // Up Unity

        void Start()
        {
            aiManager.RegisterPath(this);

            nodes = GetComponentsInChildren<PathNode>();

            foreach (var node in nodes)
                node.Controller = this;

            if (StartingNode == null)
                StartingNode = nodes[UnityEngine.Random.Range(0, nodes.Length)];
        }
    }
}
