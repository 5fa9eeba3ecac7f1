using System.Collections.Generic;
using Framework.Tick;

namespace Simulation
{
    /// <summary>
    /// Voice-over lines asked for during a frame are played on the next tick, one line at a time:
    /// a new line waits until the previous one has had MIN_GAP seconds, and the same line queued
    /// twice plays once.
    /// </summary>
    internal sealed class VOManager : IVOManager, ITickable
    {
        const float MIN_GAP = 2.5f;

        readonly List<string> _queue = new List<string>();
        float _timeSinceLastVO = MIN_GAP;

        public void PlayVO(string eventName)
        {
            if (!_queue.Contains(eventName))
                _queue.Add(eventName);
        }

        public void Tick(float deltaSec)
        {
            _timeSinceLastVO += deltaSec;
            if (_queue.Count == 0 || _timeSinceLastVO < MIN_GAP)
                return;

            string eventName = _queue[0];
            _queue.RemoveAt(0);
            _timeSinceLastVO = 0f;
            Fabric.EventManager.Instance.PostEvent(eventName);
        }
    }
}
