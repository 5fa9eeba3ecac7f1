using UnityEngine;

namespace NetworkEvents
{
    /// <summary>
    /// A dependency that also names the network view it belongs to.
    /// </summary>
    public class NetworkDependencyViewId : NetworkDependency
    {
        public NetworkViewID viewId;

        public NetworkDependencyViewId()
        {
        }

        public NetworkDependencyViewId(byte[] data) : base(data)
        {
        }
    }
}
