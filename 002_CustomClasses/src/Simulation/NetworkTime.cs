/*
 * Keeps a process-wide game clock in static fields. Each tick advances it by the frame delta in
 * replays, by wall-clock time in multiplayer while running, or by Unity's real delta otherwise.
 * Submit jumps the clock to a server time and restarts a blend from the previous value.
 * FloatTimeLerped eases from that previous value toward the new time.
 */
using System;
using UnityEngine;
using Svelto.Context;
using Svelto.IoC;
using Framework.Tick;

namespace Simulation
{
	sealed class NetworkTime : ITickable, IInitialize, IWaitForFrameworkDestruction
	{
		static bool _isRunning;

		static double _Time;
		static double _TimeLerpBase;
		static float _FloatTime;
		static float _lerp;

		public static double Time { get { return _Time; } }
		public static float FloatTime { get { return _FloatTime; } }
		/// <summary>
		/// Interpolates from the pre-submit base to the current time by _lerp. Replay and offline
		/// ticks set _lerp to 1, so there the result is simply the current time.
		/// </summary>
		public static float FloatTimeLerped { get { return Mathf.Lerp((float)_TimeLerpBase, (float)_Time, _lerp); } }
		public static bool IsRunning { get { return _isRunning; } internal set { _isRunning = value; } }

		DateTime lastUpdate;

		public void OnDependenciesInjected()
		{
			_TimeLerpBase = FloatTime;
			lastUpdate = DateTime.UtcNow;
			_lerp = 1;
		}

		internal void Submit(double t)
		{
			// Server times that arrive while the clock is not running are ignored.
			if (!IsRunning)
				return;

			_TimeLerpBase = FloatTime;
			_Time = t;
			_lerp = 0;
		}

		public void Tick(float deltaSec)
		{
			if (WorldSwitching.GetGameState() == GameState.SimulationReplay)
			{
				_Time += deltaSec;
				_lerp = 1;
			}
			else if (WorldSwitching.IsMultiplayer())
			{
				if (!IsRunning)
					return;

				TimeSpan diff = DateTime.UtcNow - lastUpdate;
				double dt = diff.TotalSeconds;
				_Time += dt;
				lastUpdate = DateTime.UtcNow;
				if (_lerp < 1)
				{
					_TimeLerpBase += dt;
					// Adding 0.25 per second means a blend finishes after four seconds. Meanwhile
					// the base advances with the clock, so both ends of the blend move together.
					_lerp += deltaSec * 0.25f;
					_lerp = Mathf.Clamp01(_lerp);
				}
			}
			else
			{
				if (UnityEngine.Time.timeScale > 0)
					_Time += TimeC.realDeltaTime;

				_lerp = 1;
			}

			_FloatTime = (float) _Time;
		}

		public void OnFrameworkDestroyed()
		{
			_Time = 0;
			_FloatTime = 0;
			_TimeLerpBase = 0;
			_lerp = 0;
		}
	}
}
