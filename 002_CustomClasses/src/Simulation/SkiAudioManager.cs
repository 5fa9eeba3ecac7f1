/*
 * Drives the wheel-audio sound for machines that have skis. The constructor starts the sound at
 * zero-speed settings. Each FixedUpdate then measures forward speed from the change in position
 * and averages the last eight samples. It scales that average against MAX_SPEED and sends it as
 * the WHEELSPIN parameter.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Simulation {
	public class SkiAudioManager {
		private const string audioName = "KUB_DEMO_fabric_Wheels";
		private const float level = 3;
		private const float rpm = 0;

		private const int SPEED_HISTORY_COUNT = 8;
		private const float MAX_SPEED = 10;

		private Rigidbody _rigidbody;
		private Transform _rigidbodyT;
		private GameObject _machineRoot;

		private Vector3 _prevPosition = Vector3.zero;
		private Queue<float> _speedHistory = new Queue<float>();


		public SkiAudioManager (Rigidbody root, CubeSki[] skis)
		{
			// With no skis, no sound starts and _rigidbody stays null, which makes FixedUpdate do
			// nothing.
			bool hasSkis = skis.Length > 0;

			if (hasSkis) {
				_rigidbody = root;
				_rigidbodyT = _rigidbody.GetComponent<Transform>();
				_machineRoot = _rigidbody.gameObject;

				// Start audio with all parameters for 0 speed state
				Fabric.EventManager.Instance.PostEvent(audioName, Fabric.EventAction.PlaySound, null, _machineRoot);
				Fabric.EventManager.Instance.SetParameter(audioName, "Level", level, _machineRoot);
				Fabric.EventManager.Instance.SetParameter(audioName, "RPM", rpm, _machineRoot);

				// Seeding this makes the first FixedUpdate measure movement from the spawn point
				// rather than from Vector3.zero.
				_prevPosition = _rigidbody.position;
			}
		}

		public void FixedUpdate (float deltaTime)
		{
			if (_rigidbody != null) {
				Vector3 pos = _rigidbody.position;
				Vector3 vel = (pos - _prevPosition) / deltaTime;
				// Only motion along the machine's forward axis counts, and the absolute value
				// makes reversing count as speed. Sideways sliding adds nothing.
				float speed = Mathf.Abs(Vector3.Dot(vel, _rigidbodyT.forward));
				_prevPosition = pos;

				_speedHistory.Enqueue(speed);
				// This keeps a moving window of at most SPEED_HISTORY_COUNT samples.
				while (_speedHistory.Count > SPEED_HISTORY_COUNT) {
					_speedHistory.Dequeue();
				}

				float speedSum = 0;
				foreach (float s in _speedHistory) {
					float speedHistory = s;
					speedSum += speedHistory;
				}

				// Count is at least 1 here, because a sample was just enqueued.
				speedSum /= _speedHistory.Count;

				// Normalize speed to between 0 and 1, where 0 is 0 speed, and 1 is max speed
				float normalizedSpeed = Mathf.Clamp01(speedSum / MAX_SPEED);

				// Update audio parameter
				Fabric.EventManager.Instance.SetParameter(audioName, "WHEELSPIN", normalizedSpeed, _machineRoot);
			}
		}
	}
}
