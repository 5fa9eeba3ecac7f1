/*
 * Runs a particle effect that stays on one player's machine for a set time. Initiate must run once
 * before Attach: it parents the loop and end systems under this object and stores a base start
 * size for every child system. Attach turns the object on, colours it by team, sizes it to the
 * machine and starts the loop. LateTick keeps it on the machine's centre of mass and counts the
 * time down. End runs on timeout or when that machine is destroyed, and the object turns itself
 * off once the end delay has passed.
 */
using System.Collections.Generic;
using UnityEngine;
using CustomClasses;
using Framework.Tick;
using Svelto.IoC;


namespace CustomClasses.AttachEffects
{
	internal class AttachEffect : MonoBehaviour, ILateTickable, IInitialize
	{
		[Inject(true)]
		DestructionReporter destructionReporter { get; set; }
		[Inject(true)]
		RigidbodyDataContainer rigidbodyContainer { get; set; }
		[Inject(true)]
		PlayerTeamsContainer teamsContainer { get; set; }
		[Inject(true)]
		MachineInfoContainer infoContainer { get; set; }
		[Inject(true)]
		global::Simulation.SpectateTarget spectateTarget { get; set; }

		public float rescaleFactor = 0.33f;
		public float startScaleMultiplier = 1f;
		public float minSize = 1;
		public float maxSize = 5;

		/// <summary>
		/// -1 means no player. OnDisable restores it, and LateTick turns the object off while it is
		/// negative, so enabling it without Attach shuts it straight down.
		/// </summary>
		int _playerOn = -1;

		Transform T;
		ParticleSystem _loopSys;
		ParticleSystem _endSys;

		float _disableGoDelay;
		float _endTimer;

		ParticleSystem[] _allParticles;
		Dictionary<ParticleSystem, float> _particleStartSizes;

		bool _playingLoop;

		public void OnDependenciesInjected()
		{
			destructionReporter.OnMachineDestroyed += HandleMachineDestroyed;
		}

		public void OnDestroy()
		{
			destructionReporter.OnMachineDestroyed -= HandleMachineDestroyed;
		}

		private void HandleMachineDestroyed(int playerId)
		{
			// The _playingLoop check stops End, and so onEffectEnded, from firing a second time
			// for an effect that is already ending.
			if(_playerOn == playerId && _playingLoop)
			{
				End();
			}
		}

		internal void Initiate(ParticleSystem loopSystem, ParticleSystem endSystem, float disableGoDelay)
		{
			T = transform;
			_disableGoDelay = disableGoDelay;

			_loopSys = loopSystem;
			_endSys = endSystem;

			if(_loopSys != null)
			{
				_loopSys.transform.SetParent(T);
				_loopSys.transform.localPosition = Vector3.zero;
			}
			if(_endSys != null)
			{
				_endSys.transform.SetParent(T);
				_endSys.transform.localPosition = Vector3.zero;
			}

			_allParticles = GetComponentsInChildren<ParticleSystem>();
			_particleStartSizes = new Dictionary<ParticleSystem, float>();
			foreach(ParticleSystem sys in _allParticles)
			{
				// startScaleMultiplier is applied only here, so changing it after Initiate has no
				// effect on sizing.
				_particleStartSizes[sys] = sys.startSize * startScaleMultiplier;
			}
		}

		internal void Attach(int playerOn, float duration)
		{
			gameObject.SetActive(true);
			TeamColourUtility.ColourParticles(teamsContainer.IsOnEnemyTeam(TargetType.Player, playerOn), gameObject, teamsContainer.GetPlayerTeam(TargetType.Player, playerOn));
			_playingLoop = true;
			// The timer counts up from minus the duration, and crossing zero ends the loop. With
			// duration 3 and a disable delay of 2, End fires after about 3 s and resets the timer
			// to 0, and the object turns off about 2 s later.
			_endTimer = -duration;
			T.up = Vector3.up;

			_playerOn = playerOn;
			MachineInfo info = infoContainer.GetMachineInfo(TargetType.Player, playerOn);
			Resize(info.MachineSize);

			if(_loopSys != null)
				_loopSys.Play();
		}

		internal void End()
		{
			_playingLoop = false;
			_endTimer = 0;
			if(_loopSys != null)
				_loopSys.Stop();
			if(_endSys != null)
				_endSys.Play();
			if(onEffectEnded != null)
				onEffectEnded(this);
		}

		public event System.Action<AttachEffect> onEffectEnded;

		void Resize(float newSize)
		{
			// Example: a MachineSize of 9 gives 9 × 0.33 = 2.97, which lies inside [1, 5]. A
			// system with base size 0.5 then gets 0.5 × 2.97 + 0.297 ≈ 1.78.
			newSize = Mathf.Clamp(newSize * rescaleFactor, minSize, maxSize);
			for(int i = _allParticles.Length, j = 0; j < i; j++)
			{
				var sys = _allParticles[j];
				// Sizes are scaled from the stored base, not the current size, so repeated Attach
				// calls do not compound.
				sys.startSize = (_particleStartSizes[sys] * newSize) + newSize * (0.1f);
			}
		}

		void OnEnable()
		{
			TickBehaviour.Instance.AddLate(this);
		}

		void OnDisable()
		{
			_playerOn = -1;
			TickBehaviour.Instance.RemoveLate(this);
		}

		public void LateTick(float deltaSec)
		{
			if(_playerOn < 0)
			{
				gameObject.SetActive(false);
				return;
			}

			_endTimer += deltaSec;
			if(_endTimer > 0)
			{
				if(_playingLoop)
					End();
			}
			if(!_playingLoop && _endTimer > _disableGoDelay)
			{
				gameObject.SetActive(false);
				return;
			}

			if(_playerOn == spectateTarget.spectatedPlayerId)
			{
				var rb = rigidbodyContainer.GetRigidBodyData(TargetType.Player, _playerOn);
				T.position = rb.transform.TransformPoint(rb.centerOfMass);
			}
			else
			{
				T.position = rigidbodyContainer.GetRigidBodyData(TargetType.Player, _playerOn).worldCenterOfMass;
			}
		}
	}
}
