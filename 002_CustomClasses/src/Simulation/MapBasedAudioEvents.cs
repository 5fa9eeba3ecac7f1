/*
 * Exposes a serialized, inspector-set audio event name for game start.
 */
using UnityEngine;

namespace Simulation
{
    class MapBasedAudioEvents : MonoBehaviour
    {
        [SerializeField] private string gameStart;
        public string GameStart
        {
            get { return gameStart; }
        }

        private void Start()
        {
        }
    }
}
