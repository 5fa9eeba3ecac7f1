/*
 * Provides the replay tick clock. ReplayTicker adds up late-tick time and raises OnTick once for
 * every whole interval elapsed. StartTicking and StopTicking register and unregister it with the
 * injected ITicker, which drives LateTick, and Jump advances its counter directly.
 * ReplayTickerInactive implements the same interface while doing nothing: its tick stays 0, start
 * and stop only warn, and it never raises OnTick.
 */
using System;
using Framework.Tick;
using Svelto.IoC;
using UnityEngine;

namespace CustomClasses.ReplaySystem
{
    internal class ReplayTickerInactive : IReplayTicker
    {
        public event Action<int> OnTick;

        public int GetCurrentTick() { return 0; }
        public float GetPartialTime() { return 0; }
        public void SetTickingInterval(float interval) { }

        public void StartTicking() { Utility.Console.LogWarning("Cannot start " + GetType().Name); }
        public void StopTicking() { Utility.Console.LogWarning("Cannot stop " + GetType().Name); }
        public void Jump(int ticks) { }
    }

    internal class ReplayTicker : ILateTickable, IReplayTicker
    {
        [Inject(true)] ITicker ticker { get; set; }

        public event Action<int> OnTick;

        /// <summary>
        /// Used until SetTickingInterval replaces it.
        /// </summary>
        private float _tickInterval = 0.04f;
        private float _tickingTimer;
        private int _replayTick;
        private bool _firstStartDone = false;
        private bool _isTicking = false;

        /// <summary>
        /// Example with a 0.04 s interval: a leftover of 0.03 plus a 0.06 frame gives 0.09, which
        /// raises two ticks and leaves 0.01. The comparison is strict, so an exact 0.04 waits for
        /// the next frame. A non-positive interval returns early and never loops.
        /// </summary>
        public void LateTick(float deltaSec)
        {
            if (_tickInterval <= 0) return;

            _tickingTimer += deltaSec;

            while (_tickingTimer > _tickInterval)
            {
                _replayTick++;
                _tickingTimer -= _tickInterval;
                if (OnTick != null) OnTick(_replayTick);
            }
        }

        public void SetTickingInterval(float interval)
        {
            Utility.Console.SystemLog($"[{GetType().Name}] Set ticking interval: {interval}");
            _tickInterval = interval;
        }

        public int GetCurrentTick() { return _replayTick; }
        /// <summary>
        /// Time into the current tick, clamped to the range 0 to the interval.
        /// </summary>
        public float GetPartialTime() { return Mathf.Clamp(_tickingTimer, 0f, _tickInterval); }

        public void StartTicking()
        {
            Utility.Console.SystemLog("[" + GetType().Name + "] Start");
            // Tick 0 is raised before registration, so handlers see it before LateTick raises tick
            // 1.
            if (_firstStartDone == false && OnTick != null) OnTick(0);

            ticker.AddLate(this);
            _isTicking = true;
        }

        public void StopTicking()
        {
            Utility.Console.SystemLog("[" + GetType().Name + "] Stop");
            ticker.RemoveLate(this);
            _isTicking = false;
        }

        public void Jump(int ticks)
        {
            // Jumps are ignored while stopped, and the timer is left unchanged.
            if (_isTicking == false) return;

            Utility.Console.Log($"[{GetType().Name}] Jump {ticks} ticks");

            for (int i = 0; i < ticks; i++)
            {
                // Raises events for the ticks after the current tick without advancing the
                // timer; for example Jump(3) at tick 10 raises 11, 12 and 13 and leaves the tick
                // at 13.
                OnTick?.Invoke(this._replayTick + i + 1);
            }
            
            // The counter is advanced after the loop, so the raised ticks count up from the old
            // value.
            _replayTick += ticks;
        }
    }
}
