using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// The one scene object that carries the client's network components. Each component is
    /// added the first time it is asked for.
    /// </summary>
    internal sealed class NetworkGameObject : MonoBehaviour
    {
        static NetworkGameObject _instance;

        public static NetworkGameObject Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new GameObject("NetworkGameObject").AddComponent<NetworkGameObject>();
                return _instance;
            }
        }

        public T GetNetworkComponent<T>() where T : Component
        {
            T component = GetComponent<T>();
            if (component == null)
                component = gameObject.AddComponent<T>();
            return component;
        }

        void OnDestroy()
        {
            if (_instance == this)
                _instance = null;
        }
    }
}
