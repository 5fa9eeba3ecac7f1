using System;
using UnityEngine;

namespace Mothership
{
    /// <summary>
    /// Counts down a game mode's cooldown. Listeners hear each whole second that passes and when
    /// the mode changes between cooling down and available.
    /// </summary>
    internal sealed class BattleCooldownTimer
    {
        public event Action onModeChanged = delegate { };
        public event Action<int> onSecondsChanged = delegate { };

        float _timeLeft;
        int _lastSeconds;

        public void StartCounting(float cooldownTime)
        {
            bool wasFinished = IsCooldownFinished();
            _timeLeft = Mathf.Max(0f, cooldownTime);
            _lastSeconds = Mathf.CeilToInt(_timeLeft);
            onSecondsChanged(_lastSeconds);
            if (wasFinished != IsCooldownFinished())
                onModeChanged();
        }

        public bool IsCooldownFinished()
        {
            return _timeLeft <= 0f;
        }

        public void Tick(float deltaTime)
        {
            if (IsCooldownFinished())
                return;

            _timeLeft = Mathf.Max(0f, _timeLeft - deltaTime);
            int seconds = Mathf.CeilToInt(_timeLeft);
            if (seconds != _lastSeconds)
            {
                _lastSeconds = seconds;
                onSecondsChanged(seconds);
            }
            if (IsCooldownFinished())
                onModeChanged();
        }
    }
}
