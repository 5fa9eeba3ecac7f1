using System.Collections.Generic;
using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// Plays the sounds of each team's base on the base itself: the low health alarm loop, and
    /// stops them all when the base is destroyed.
    /// </summary>
    internal sealed class TeamBaseDestructionAudioTrigger
    {
        const string LOW_HEALTH_LOOP = "TeamBase_LowHealth_Loop";

        readonly Dictionary<int, GameObject> _bases = new Dictionary<int, GameObject>();
        readonly HashSet<int> _lowHealthLoops = new HashSet<int>();

        public void AddBase(int baseId, GameObject audioSource)
        {
            _bases[baseId] = audioSource;
        }

        public void PlayLowHealthLoop(int baseId)
        {
            GameObject audioSource;
            if (_lowHealthLoops.Contains(baseId) || !_bases.TryGetValue(baseId, out audioSource))
                return;

            _lowHealthLoops.Add(baseId);
            Fabric.EventManager.Instance.PostEvent(LOW_HEALTH_LOOP, Fabric.EventAction.PlaySound, null, audioSource);
        }

        public void StopAllAudio(int baseId)
        {
            GameObject audioSource;
            if (!_bases.TryGetValue(baseId, out audioSource))
                return;

            _lowHealthLoops.Remove(baseId);
            Fabric.EventManager.Instance.PostEvent(LOW_HEALTH_LOOP, Fabric.EventAction.StopSound, null, audioSource);
        }
    }
}
