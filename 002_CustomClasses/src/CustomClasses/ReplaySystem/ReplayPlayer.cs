/*
 * Plays back the replay stored in ReplayManager.ReplayToPlay. At dependency injection it takes
 * that replay, sets the ticker interval, injects every recorded event and groups the events by
 * their play tick. On each ticker tick it pushes the remote players' motion for that tick, plays
 * that tick's events and signals the end once playback passes the recorded tick total. After
 * framework initialization it hands the replay to a LocalPlayerPlayback and clears the static
 * slot, so OnDependenciesInjected must run before OnFrameworkInitialized or replay would be null.
 */
#nullable disable warnings
using System;
using System.Collections.Generic;
using CustomClasses.ReplaySystem.Benchmarking;
using CustomClasses.ReplaySystem.Events;
using Framework.Tick;
using Simulation;
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;
using Utility;
using Console = Utility.Console;
using Debug = UnityEngine.Debug;

namespace CustomClasses.ReplaySystem
{
    internal class ReplayPlayer : IReplayPlayer, IInitialize, IWaitForFrameworkInitialization, IWaitForFrameworkDestruction
    {
        [Inject(true)]
        private IReplayTicker replayTicker { get; set; }

        [Inject(true)]
        private IEntitySystemContext esContext { get; set; }

        [Inject(true)]
        private IDispatchWorldSwitching worldSwitching { get; set; }

        [Inject(true)]
        private MachineSyncClient machineSyncClient { get; set; }

        [Inject(true)]
        private GameStartDispatcher gameStartDispatcher { get; set; }

        [Inject(true)]
        private BattleEndReporter battleEndReporter { get; set; }

        public bool IsPlaying => true;
        public event Action<ReplayEvent> OnEvent;
        public event Action OnPlaybackEnded;

        /// <summary>
        /// Created with false, whereas the inactive implementations pass true; ReplayPlayerControls
        /// toggles the free flag of this object.
        /// </summary>
        private ReplayCameraData _camData = new ReplayCameraData(false);
        public ReplayCameraData CameraData => _camData;

        private Action<object> _injector;

        private ReplayBenchmark _benchmark;

        private Replay replay;

        public Replay Replay => replay;
        public IReplayMetadataReader MetadataReader => replay.GetMetadata();

        /// <summary>
        /// Events keyed by playTick. Each list keeps the order the events had in replay.events, and
        /// that is the order in which they play within one tick.
        /// </summary>
        private Dictionary<int, List<ReplayEvent>> eventDictionary = new Dictionary<int, List<ReplayEvent>>();
        /// <summary>
        /// The recorded tick total from the metadata, or 0 when the total is missing; in that case
        /// playback ends on tick 1.
        /// </summary>
        private int _lastTick;

        private LocalPlayerPlayback _localPlayerPlayback;

        private bool _playbackEnded;

        public ReplayPlayer(Action<object> injector)
        {
            _injector = injector;
        }

        public void OnDependenciesInjected()
        {
            replay = ReplayManager.ReplayToPlay;
            replayTicker.SetTickingInterval(replay.GetTickingInterval());
            replayTicker.OnTick += OnReplayTick;
            worldSwitching.OnStartWorldSwitch += OnStartWorldSwitch;

            if (_benchmark != null)
            {
                gameStartDispatcher.Register(StartBenchmarking);
                battleEndReporter.OnBattleEnded += FinishBenchmarking;
            }

            _lastTick = replay.GetMetadata().GetInt(ReplayStatic.IntegerTotalTicks);

            var list = replay.events;
            foreach (ReplayEvent ev in list)
            {
                try
                {
                    // Injection
                    try
                    {
                        // If injection fails, the failure is logged and the event is still
                        // registered for playback below.
                        _injector(ev);
                    }
                    catch (Exception e)
                    {
                        Console.LogError(new ReplayEventException(
                            "ReplayEvent injector has thrown an exception", e));
                    }

                    if (eventDictionary.TryGetValue(ev.playTick, out var playTickEvents))
                    {
                        playTickEvents.Add(ev);
                    }
                    else
                    {
                        eventDictionary.Add(ev.playTick, new List<ReplayEvent> {ev});
                    }
                }
                catch (Exception e)
                {
                    // Any other failure while grouping is logged and that event is skipped, so one
                    // bad event does not stop the rest from loading.
                    Console.LogError(new ReplayEventException(
                        $"Error while initiating event of type {ev.GetType()} at tick {ev.playTick}", e));
                }
            }

            Console.SystemLog($"[ReplayPlayer] Initialized. Tickrate: {replay.GetTickingInterval()} " +
                              $"({replay.SecondsToTicks(1)}ticks/1s)");
        }

        private void StartBenchmarking()
        {
            if (_benchmark != null)
            {
                _benchmark.StartBenchmark();
            }
        }

        private void FinishBenchmarking(bool isVictory)
        {
            if (_benchmark != null)
            {
                _benchmark.EndBenchmark();
            }
        }

        private void OnStartWorldSwitch()
        {
            // Once a world switch starts, the ticker stops and OnReplayTick is no longer called.
            replayTicker.StopTicking();
        }

        public void OnFrameworkInitialized()
        {
            _localPlayerPlayback = new LocalPlayerPlayback(replay, replayTicker, _camData);
            esContext.AddComponent(_localPlayerPlayback);
            TickBehaviour.Instance.AddLate(_localPlayerPlayback);

            // Cleared after use, so a later ReplayPlayer does not pick up the same replay.
            ReplayManager.ReplayToPlay = null;
        }

        private void OnReplayTick(int tick)
        {
            // Remote Player Body Motion
            foreach (var kvp in replay.remotePlayerMotionData)
            {
                int playerId = kvp.Key;
                RemotePlayerData data = kvp.Value;
                // Get returns null when this player has no motion recorded for the tick, and
                // nothing is pushed in that case.
                MachineMotionDependency motionData = data.Get(tick);

                if (motionData != null)
                {
                    machineSyncClient.PushDataToHistory(playerId, motionData);
                }
            }


            if (eventDictionary.TryGetValue(tick, out var events))
            {
                int count = events.Count;
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        ReplayEvent ev = events[i];

                        // Each event is handled separately: an exception from Play or from an
                        // OnEvent handler is logged and the tick's remaining events still run.
                        // OnEvent fires only after Play succeeds.
                        try
                        {
                            ev.Play();
                            OnEvent?.Invoke(ev);
                        }
                        catch (Exception e)
                        {
                            Console.LogError(new ReplayEventException("Error executing event of type " +
                                                                      $"{ev.GetType().ToString()}", e));
                        }
                    }
                }
            }

            // Ends one tick after the last recorded tick: with a total of 1200, tick 1201 stops
            // the ticker and raises OnPlaybackEnded. _playbackEnded stops it from firing again if
            // a later tick still arrives.
            if (tick > _lastTick && !_playbackEnded)
            {
                replayTicker.StopTicking();

                Console.SystemLog($"[{GetType().Name}] OnPlaybackEnded");
                _playbackEnded = true;
                try
                {
                    // Exceptions from subscribers, such as ReplayPlayerControls.ReplayEnded, are
                    // logged so that they cannot escape the tick callback.
                    OnPlaybackEnded?.Invoke();
                }
                catch (Exception e)
                {
                    Console.LogError(new ReplayException("OnPlaybackEnded delegate exception", e));
                }
            }
        }

        public void OnFrameworkDestroyed()
        {
            // The slot is also cleared on teardown, which covers the case where
            // OnFrameworkInitialized never ran.
            ReplayManager.ReplayToPlay = null;
        }
    }
}
