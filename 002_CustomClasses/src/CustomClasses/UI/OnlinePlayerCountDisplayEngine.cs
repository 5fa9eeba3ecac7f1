/*
 * Keeps one shared online count for every registered IDisplayOnlinePlayerCount and pushes changes
 * to all of them. Tick counts down a timer only while displays exist. When the timer expires, at
 * least one display is active and the client is connected, Tick issues one ListRooms query and
 * takes the number of rooms returned as the count. The reply is queued through MainThreadCaller,
 * and NotifyOfPlayerCount forwards a value only when it differs from the last one. The value -1 is
 * sent on the first tick and whenever the client is not connected.
 */
namespace CustomClasses.UI
{
    using Framework.ES;
    using Framework.Tick;
    using Svelto.DataStructures;
    using Utility;

    using System;
    using System.Collections.Generic;
    using Console = Utility.Console;

    /// <summary>
    /// Manages the online player counter logic globally
    /// This is done so that we don't have to hit the servers multiple times as each displayer updates.
    /// </summary>
    internal class OnlinePlayerCountDisplayEngine : IEngine, ITickable
    {
        /// <summary>
        /// How often to update the value when a display is active.
        /// </summary>
        private const float UPDATE_RATE = 60F;

        /// <summary>
        /// How often to update the value when no displayer is active.
        /// </summary>
        private const float INACTIVE_UPDATE_DELAY = 0.5F;

        /// <summary>
        /// Starts at one second, so the first query is attempted about a second after ticking
        /// begins with a display present.
        /// </summary>
        private float _updateTimer = 1.0F;

        private FasterList<IDisplayOnlinePlayerCount> _displays = new FasterList<IDisplayOnlinePlayerCount>();

        /// <summary>
        /// -2 is a value that is never sent, so the first -1 notification is not swallowed by the
        /// duplicate check.
        /// </summary>
        private int _lastPlayerCount = -2;

        private bool _firstTick = true;

        public Type[] AcceptedComponents()
        {
            return new[]
            {
                typeof(IDisplayOnlinePlayerCount)
            };
        }

        public void Add(IComponent obj)
        {
            var display = obj as IDisplayOnlinePlayerCount;
            _displays.Add(display);

            // A new display immediately receives the current value, which is -2 before any
            // notification has gone out.
            display.OnPlayerCountUpdated(_lastPlayerCount);
        }

        public void Remove(IComponent obj)
        {
            _displays.Remove(obj as IDisplayOnlinePlayerCount);
        }

        public void Tick(float deltaSec)
        {
            if (_displays.Count == 0)
            {
                return;
            }

            if (_firstTick)
            {
                _firstTick = false;
                NotifyOfPlayerCount(-1);
            }

            _updateTimer -= deltaSec;
            if (_updateTimer < 0.0F)
            {
                var someActive = false;
                foreach (var display in _displays)
                {
                    if (display.IsActive())
                    {
                        someActive = true;
                        break;
                    }
                }

                if (!someActive)
                {
                    _updateTimer = INACTIVE_UPDATE_DELAY;
                    return;
                }

                if (PlayerIOUtility.Instance == null || !PlayerIOUtility.Instance.isConnected)
                {
                    // While offline, the connection is checked again every ten seconds.
                    _updateTimer = 10.0F;
                    NotifyOfPlayerCount(-1);
                    return;
                }

                Console.Log("[OnlinePlayerCountDisplayEngine] Start ListRooms");
                _updateTimer = UPDATE_RATE;
                PlayerIOUtility.Instance.client.Multiplayer.ListRooms("WebService", null, 50, 0, Internal_OnSuccess);
            }
        }

        private void OnSuccess(PlayerIOClient.RoomInfo[] value)
        {
            var onlineCount = value.Length;
            Console.Log(string.Format("[OnlinePlayerCountDisplayEngine] ListRooms Success: {0}", onlineCount));

            // An empty room list is reported as one, so a successful query never shows zero.
            if (onlineCount == 0)
            {
                onlineCount = 1;
            }

            NotifyOfPlayerCount(onlineCount);
        }

        private void NotifyOfPlayerCount(int count)
        {
            if (_lastPlayerCount == count)
            {
                return;
            }
            _lastPlayerCount = count;

            foreach (var display in _displays)
            {
                // A throwing display is logged and skipped, so the remaining displays still
                // receive the count.
                try
                {
                    display.OnPlayerCountUpdated(count);
                }
                catch (Exception e)
                {
                    Console.LogError(e);
                }
            }
        }

        private void Internal_OnSuccess(PlayerIOClient.RoomInfo[] value)
        {
            // Resets the timer to the full 60 seconds again, counted from the reply's arrival as
            // well as from the request.
            _updateTimer = UPDATE_RATE;
            MainThreadCaller.Instance.PushAction(() =>
            {
                OnSuccess(value);
            });
        }
    }
}
