/*
 * Tracks whether the shields of each of two teams are on, and notifies registered listeners only
 * when a team's state changes.
 */
using System;

namespace Simulation
{
    sealed class FusionShieldsObserver
    {
        const int NUM_TEAMS = 2;
        /// <summary>
        /// Starting with an empty delegate means raising the event never hits null, even after
        /// every listener unregisters.
        /// </summary>
        event Action<int, bool> OnShieldsChangedState = delegate { };

        bool[] _shieldEnabled = new bool[NUM_TEAMS];

        /// <summary>
        /// enabled needs at least two entries. Starting from all false, a call with {true, false}
        /// raises only (0, true).
        /// </summary>
        internal void ShieldsEnabled(bool[] enabled)
        {
            for (int i = 0; i < NUM_TEAMS; i++)
            {
                if (_shieldEnabled[i] != enabled[i])
                {
                    OnShieldsChangedState(i, enabled[i]);
                    _shieldEnabled[i] = enabled[i];
                }
            }
        }

        internal void RegisterShieldEnabled(Action<int, bool> action)
        {
            OnShieldsChangedState += action;
        }

        internal void UnregisterShieldEnabled(Action<int, bool> action)
        {
            OnShieldsChangedState -= action;
        }
    }
}
