/*
 * Coordinates a group of plasma cannons so that they fire in volleys. A shared refire timer gates
 * a set of primary weapons, and a second set follows each primary shot with short, jittered "flam"
 * shots. RegisterWeapon and UnregisterWeapon work out the refire period from a per-weapon-count
 * table, the overclock multiplier and the reload modifier, and then rebuild both firing sets. Each
 * frame, Tick first finds the machine input and then runs UpdateValues to advance the timers.
 * Weapons ask CanFire, which takes them out of their set as they fire. On the next update the
 * timer restarts, a replay event is recorded and the flam weapons are queued. During replay
 * playback, recorded reload events set the timer instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomClasses.ReplaySystem;
using CustomClasses.ReplaySystem.Events;
using CustomClasses.Utils;
using Svelto.DataStructures;
using UnityEngine;
using Utility;

namespace Simulation
{
	internal class PlasmaCannonWeaponManager : IOverclockable, IWeaponManager
	{
		protected readonly IReplayRecorder _replayRecorder;

		protected readonly PlayerTeamsContainer _playerTeamsContainer;

		protected readonly PlayerModifierContainer _modifiersContainer;

		/// <summary>
		/// Base delay in seconds between a primary shot and the flam shots; GetFlamDelay adds a
		/// small Gaussian jitter to it.
		/// </summary>
		private const float _flamFirePeriod = 0.03f;

		/// <summary>
		/// Set by LevelUp, never below 0.025, and multiplied into every refire period.
		/// </summary>
		private float _overclockerMultiplier = 1f;

		/// <summary>
		/// Weapons that can fire now. _allWeapons also keeps weapons that were unregistered without
		/// unregisterCompletely, so later status changes still reach them.
		/// </summary>
		protected List<InternalPlasmaCannon> _weapons = new List<InternalPlasmaCannon>();

		protected List<InternalPlasmaCannon> _allWeapons = new List<InternalPlasmaCannon>();

		/// <summary>
		/// Primary weapons still to fire in the current volley. CheckCanFire removes each one as it
		/// fires, and once both sets are empty FindNextWeaponsToFire picks a new volley.
		/// </summary>
		protected FasterList<InternalPlasmaCannon> _weaponsForNextFire = new FasterList<InternalPlasmaCannon>();

		/// <summary>
		/// Weapons that fire after the primary shot, each once its own flamTimeRemaining reaches
		/// zero.
		/// </summary>
		protected FasterList<InternalPlasmaCannon> _weaponsForNextFlam = new FasterList<InternalPlasmaCannon>();

		/// <summary>
		/// Set by CheckCanFire on any primary shot and consumed by the next UpdateValues, so the
		/// timer restarts once per volley rather than once per weapon.
		/// </summary>
		private bool _firing;

		/// <summary>
		/// Flam shots are allowed only after a primary shot in the current volley; the flag is
		/// cleared when a new volley is chosen.
		/// </summary>
		private bool _firingFlam;

		/// <summary>
		/// Counts down each update, and primary weapons may fire once it is at or below zero; the
		/// small start value lets the first volley fire almost at once.
		/// </summary>
		private float _refireTimeRemaining = 0.01f;

		/// <summary>
		/// Equals the table length: 6 for a normal machine, 25 for a megabot.
		/// </summary>
		internal readonly int maxWeaponsToFire;

		/// <summary>
		/// Refire period in seconds by number of weapons, read at index n-1 for n weapons; for
		/// example, 3 weapons on a normal machine give 3.8.
		/// </summary>
		internal readonly float[] groupFirePeriod;

		/// <summary>
		/// Period the timer was last reset to; reloadProgress divides by it.
		/// </summary>
		private float _latestRefirePeriod;

		protected bool _destroyed;

		protected bool _isLocal;

		internal IMachineControl machineInput { private get; set; }

		public float actualRefirePeriod { get; set; }

		public int numberWeapons
		{
			get { return this._weapons.Count; }
		}

		public int numberWeaponsReady
		{
			get { return this._weapons.Count; }
		}

		public float zoomFov
		{
			get { return 35f; }
		}

		public virtual bool allowZoom
		{
			get { return true; }
		}

		public bool pressedFire { get; set; }

		public bool justFired { get; set; }

		public event Action OnAllWeaponsDestroyed = () => { };

		public event Action OnFirstWeaponAdded = () => { };

		protected float _reloadTimeModifier = 1f;

		public CharacterInputAxis ReloadInputKey
		{
			get { return CharacterInputAxis.RELOAD_UNUSED; }
		}

		/// <summary>
		/// Fraction of the current refire wait already passed. For example, a 4 s period with 1 s
		/// remaining gives 0.75, and a negative remaining time clamps to 1. The zero check covers
		/// the case where no weapons have ever been counted.
		/// </summary>
		public float reloadProgress
		{
			get
			{
				if (_latestRefirePeriod == 0f)
				{
					return 0f;
				}

				return Mathf.Clamp01(1f - _refireTimeRemaining / _latestRefirePeriod);
			}
		}

		public PlasmaCannonWeaponManager(
			PlayerTeamsContainer teamsContainer,
			PlayerModifierContainer modifiersContainer,
			IReplayRecorder replayRecorder,
			IReplayPlayer replayPlayer,
			bool isMegabot)
		{
			// The megabot table covers up to 25 weapons and starts shorter but rises further.
			if (!isMegabot)
			{
				this.groupFirePeriod = new[]
				{
					3f,
					3.4f,
					3.8f,
					4.2f,
					4.6f,
					5f,
				};
			}
			else
			{
				this.groupFirePeriod = new[]
				{
					2.8f,
					3.1f,
					3.4f,
					3.8f,
					4.2f,
					4.4f,
					4.6f,
					4.8f,
					5,
					5.4f,
					5.8f,
					6.2f,
					6.4f,
					6.8f,
					7,
					7.2f,
					7.4f,
					7.6f,
					7.8f,
					8,
					8.2f,
					8.4f,
					8.6f,
					8.8f,
					9f,
				};
			}

			this.maxWeaponsToFire = this.groupFirePeriod.Length;
			this.justFired = false;
			this.pressedFire = false;

			this._replayRecorder = replayRecorder;
			_playerTeamsContainer = teamsContainer;
			this._modifiersContainer = modifiersContainer;

			// Subscribes only if playback is already active at construction, so OnReplayEvent is
			// never wired for a manager made earlier.
			if (replayPlayer.IsPlaying)
			{
				replayPlayer.OnEvent += OnReplayEvent;
			}
		}

		/// <summary>
		/// Recomputes the period for the new multiplier. Unlike UpdateWeaponList, it neither clamps
		/// the running timer nor rebuilds the firing sets.
		/// </summary>
		public virtual void LevelUp(OverclockerLevelData levelData)
		{
			this._overclockerMultiplier = Mathf.Max(0.025f, levelData.plasmaFireRate);
			int weaponCountToUse = Mathf.Min(this._weapons.Count, this.maxWeaponsToFire);

			if (weaponCountToUse == 0)
			{
				this.actualRefirePeriod = 0f;
			}
			else
			{
				this.actualRefirePeriod = this.GetRefirePeriod(weaponCountToUse);
			}
		}

		public void Reload()
		{
		}

		/// <summary>
		/// _isLocal decides whether replay events are recorded and applied. The modifier listener
		/// feeds OnReloadTimeModifierChanged.
		/// </summary>
		public void SetOwner(int playerId, int machineId)
		{
			_isLocal = _playerTeamsContainer.IsMe(playerId, TargetType.Player);
			_modifiersContainer.AddListener(playerId, 112001,
				OnReloadTimeModifierChanged, false);
		}

		/// <summary>
		/// Until a component implementing IMachineControl is found, no timers advance and no
		/// volleys are chosen.
		/// </summary>
		public void Tick(GameObject gameObject)
		{

            if (machineInput == null)
			{
				FindMachineInput(gameObject);
			}

			if (machineInput != null)
			{
				UpdateValues();
			}
		}

		public void FixedTick(GameObject gameObject) { }

		private void UpdateValues()
		{
			if (!NetworkTime.IsRunning)
			{
				return;
			}

			// The step is capped at TimeC.deltaTime and clamped to 0–2 s, so a long frame cannot
			// jump far through the refire wait.
			float timePassed = Time.unscaledDeltaTime;
			if (timePassed > TimeC.deltaTime)
			{
				timePassed = TimeC.deltaTime;
			}

			timePassed = Mathf.Clamp(timePassed, 0f, 2f);

			this._refireTimeRemaining -= timePassed;
			// Only flam weapons already queued by a finished primary shot count down.
			foreach (InternalPlasmaCannon queued in this._weaponsForNextFlam)
			{
				if (queued.fireQueued)
				{
					queued.flamTimeRemaining -= timePassed;
				}
			}

			// A primary shot happened since the last update: restart the full refire wait and
			// queue every remaining flam weapon with its own jittered delay.
			if (this._firing)
			{
				this._firing = false;

				this._latestRefirePeriod = this._refireTimeRemaining = this.actualRefirePeriod;

				TryCatchUtil.Invoke(RecordFiringEvent);

				foreach (InternalPlasmaCannon queued in this._weaponsForNextFlam)
				{
					queued.fireQueued = true;
					queued.flamTimeRemaining = this.GetFlamDelay();
				}
			}

			// pressedFire stays true from a shot until the fire axis drops below 0.1.
			if (this.machineInput.fire1 < 0.1f)
			{
				this.pressedFire = false;
			}

			// justFired is therefore true only between a successful CanFire and the next update.
			this.justFired = false;

			// A true result means a fresh volley was picked, so flam shots must wait for its first
			// primary shot.
			if (FindNextWeaponsToFire())
			{
				this._firingFlam = false;
			}
		}

		/// <summary>
		/// Floored at 0.1. UpdateWeaponList then recomputes the period and rebuilds the volley.
		/// </summary>
		private void OnReloadTimeModifierChanged(int modifierId, float value)
		{
			this._reloadTimeModifier = Mathf.Max(0.1f, value);
			UpdateWeaponList();
		}

		/// <summary>
		/// Records the period just started, only for the local player and only while recording.
		/// </summary>
		private void RecordFiringEvent()
		{
			if (_isLocal && this._replayRecorder.IsRecording)
			{
				this._replayRecorder.RecordEvent(
					new ReplayWeaponReloadEvent(
						this.actualRefirePeriod, WeaponCategory.PlasmaCannon), -1);
			}
		}

		/// <summary>
		/// Handles only events with playbackEventId 6 for the local player with weapons, and then
		/// only plasma-cannon reload events; the timer is set to the recorded period.
		/// </summary>
		private void OnReplayEvent(ReplayEvent ev)
		{
			if (ev.playbackEventId == 6 
				&& _isLocal 
				&& this._weapons.Count > 0)
			{
                ReplayWeaponReloadEvent weaponReloadEvent = ev as ReplayWeaponReloadEvent;

				if (weaponReloadEvent.reloadedWeaponCategory != WeaponCategory.PlasmaCannon)
				{
					return;
				}

				this._latestRefirePeriod = this._refireTimeRemaining = weaponReloadEvent.refirePeriod;
			}
		}

		/// <summary>
		/// For example, a Gaussian sample of 1 gives 0.03 + 0.005 = 0.035 s.
		/// </summary>
		internal float GetFlamDelay()
		{
			return _flamFirePeriod + MathUtility.RandomGausianDistribution() * 0.005f;
		}

		/// <summary>
		/// Takes the first MonoBehaviour on the object that implements IMachineControl;
		/// machineInput stays null if there is none.
		/// </summary>
		private void FindMachineInput(GameObject gameObject)
		{
			MonoBehaviour[] gameobjectsBehaviours = gameObject.GetComponents<MonoBehaviour>();

            foreach (MonoBehaviour potentialInput in gameobjectsBehaviours)
			{
				if (potentialInput is IMachineControl)
				{
					this.machineInput = potentialInput as IMachineControl;
					break;
				}
			}
		}

		/// <summary>
		/// Any other weapon type is rejected with an error log and not registered.
		/// </summary>
		public void RegisterWeapon(InternalBaseWeapon weapon)
		{
			InternalPlasmaCannon plasmaCannon = weapon as InternalPlasmaCannon;

			if (plasmaCannon != null)
			{
				this.Register(plasmaCannon);
				return;
			}

			Utility.Console.LogError("Wrong weapon type.");
		}

		/// <summary>
		/// The first weapon clears _destroyed and raises OnFirstWeaponAdded before it is added.
		/// _allWeapons is kept free of duplicates.
		/// </summary>
		private void Register(InternalPlasmaCannon weapon)
		{
			if (this.numberWeapons == 0)
			{
				_destroyed = false;

				TryCatchUtil.Invoke(this.OnFirstWeaponAdded);
			}

			weapon.SetReady();
			this._weapons.Add(weapon);

			this.UpdateWeaponList();

			if (!this._allWeapons.Contains(weapon))
			{
				this._allWeapons.Add(weapon);
			}
		}

		/// <summary>
		/// Non-plasma weapons are ignored without a log here.
		/// </summary>
		public void UnregisterWeapon(InternalBaseWeapon weapon, bool unregisterCompletely)
		{
			InternalPlasmaCannon plasmaCannon = weapon as InternalPlasmaCannon;

			if (plasmaCannon == null) return;

			Unregister(plasmaCannon, unregisterCompletely);
		}

		/// <summary>
		/// Takes the weapon out of both firing sets and clears its flam queue before recomputing.
		/// When the last weapon goes, the manager is marked destroyed and OnAllWeaponsDestroyed
		/// fires.
		/// </summary>
		private void Unregister(InternalPlasmaCannon weapon, bool unregisterCompletely)
		{
			if (this._weaponsForNextFire.Contains(weapon))
			{
				this._weaponsForNextFire.Remove(weapon);
			}

			if (this._weaponsForNextFlam.Contains(weapon))
			{
				this._weaponsForNextFlam.Remove(weapon);
			}

			weapon.fireQueued = false;

			this._weapons.Remove(weapon);

			this.UpdateWeaponList();

			if (unregisterCompletely)
			{
				this._allWeapons.Remove(weapon);
			}

			if (this.numberWeapons == 0)
			{
				_destroyed = true;

				TryCatchUtil.Invoke(this.OnAllWeaponsDestroyed);
			}
		}

		/// <summary>
		/// Returns the internal list itself, so callers see later registrations.
		/// </summary>
		internal List<InternalPlasmaCannon> GetWeapons()
		{
			return this._weapons;
		}

		/// <summary>
		/// Valid only for 1..maxWeaponsToFire, which callers keep to. For example, 4 weapons,
		/// multiplier 1 and modifier 1.2 give 4.2 × 1.2 = 5.04 s.
		/// </summary>
		protected virtual float GetRefirePeriod(int weaponCount)
        {
			return this.groupFirePeriod[weaponCount - 1] * _overclockerMultiplier * _reloadTimeModifier;
		}

		/// <summary>
		/// Any change to the weapon count or the modifier goes through here. The period is
		/// recomputed and the running wait is shortened if it now exceeds the period. The current
		/// volley is then discarded and a new one chosen.
		/// </summary>
		private void UpdateWeaponList()
		{
			int weaponCountToUse = Mathf.Min(this._weapons.Count, this.maxWeaponsToFire);

			if (weaponCountToUse == 0)
			{
				this.actualRefirePeriod = 0f;
			}
			else
			{
				this.actualRefirePeriod = this.GetRefirePeriod(weaponCountToUse);

				// Gives reloadProgress a divisor the first time weapons appear.
				if (_latestRefirePeriod == 0f)
				{
					_latestRefirePeriod = actualRefirePeriod;
				}
			}

			if (_refireTimeRemaining > actualRefirePeriod)
			{
				_refireTimeRemaining = actualRefirePeriod;
			}

			this._weaponsForNextFire.Clear();
			this._weaponsForNextFlam.Clear();
			FindNextWeaponsToFire();
		}

		/// <summary>
		/// Both network time and the weapon's own fire status must allow firing before the volley
		/// rules are checked.
		/// </summary>
		public virtual bool CanFire(InternalBaseWeapon checkWeapon)
		{
			if (!NetworkTime.IsRunning || !checkWeapon.FireStatusEnabled)
			{
				return false;
			}

			return CheckCanFire(checkWeapon as InternalPlasmaCannon);
		}

		/// <summary>
		/// There are two paths. When the refire wait has expired, a weapon in the primary set fires
		/// and starts the volley. While the wait is still running, a flam weapon fires once its own
		/// delay has passed, but only after a primary shot. A weapon outside both sets gets false.
		/// </summary>
		private bool CheckCanFire(InternalPlasmaCannon checkWeapon)
		{
			bool fire = false;

			if (this._refireTimeRemaining <= 0f)
			{
				if (this._weaponsForNextFire.Contains(checkWeapon))
				{
					this._weaponsForNextFire.Remove(checkWeapon);

					this._firing = true;
					this._firingFlam = true;

					fire = true;
				}

			}
			else if (checkWeapon.flamTimeRemaining <= 0f)
			{
				if (_firingFlam && (this._weaponsForNextFlam.Contains(checkWeapon)))
				{
					this._weaponsForNextFlam.Remove(checkWeapon);

					fire = true;
				}

			}

			if (fire)
			{
				this.pressedFire = true;
				this.justFired = true;
			}

			return fire;
		}

		/// <summary>
		/// Runs only when both sets are empty and weapons exist. weaponsToFire is the count capped
		/// by the table length; half of it, rounded down, goes to flam and the rest to primary. For
		/// example, 5 weapons give 3 primary and 2 flam. The order is by CurrentDamage plus a
		/// random offset from -64 to 63, so similar weapons swap places between volleys.
		/// </summary>
		private bool FindNextWeaponsToFire()
		{

			if (this._weaponsForNextFire.Count == 0 && this._weaponsForNextFlam.Count == 0 && this._weapons.Count > 0)
			{
				List<InternalPlasmaCannon> orderedWeaponList = new List<InternalPlasmaCannon>();

                foreach (InternalPlasmaCannon weapon in this._weapons)
				{
					// Clears flam queue flags left over from the previous volley.
					weapon.fireQueued = false;
					orderedWeaponList.Add(weapon);
				}

                int totalWeaponsLeft = orderedWeaponList.Count;

				int weaponsToFire = Mathf.Min(this.maxWeaponsToFire, totalWeaponsLeft);
				int flamsCount = weaponsToFire / 2;
				int actualWeaponsCount = weaponsToFire - flamsCount;

				this._weaponsForNextFire.Clear();
				this._weaponsForNextFlam.Clear();

                orderedWeaponList = orderedWeaponList
					.OrderByDescending(x => x.CurrentDamage() + UnityEngine.Random.Range(-64, 64))
					.ToList();

                int weaponIndex = 0;

                // Primary weapons come from the top of the order and are capped at 6. With 20
                // megabot weapons that means 6 primary instead of 10, while flam still takes 10.
                while (this._weaponsForNextFire.Count < actualWeaponsCount)
				{
					InternalPlasmaCannon wepToFire = orderedWeaponList[weaponIndex++];

					if (this._weaponsForNextFire.Contains(wepToFire))
                    {
						continue;
					}

					if (this._weaponsForNextFire.Count >= 6)
					{
						break;
					}

					this._weaponsForNextFire.Add(wepToFire);
				}

				weaponIndex = 0;
				// Restarts from the top and skips weapons already chosen. The flam loop stops when
				// both sets together reach maxWeaponsToFire.
				while (this._weaponsForNextFlam.Count < flamsCount)
				{
					InternalPlasmaCannon wepToFire = orderedWeaponList[weaponIndex++];

					if (this._weaponsForNextFire.Contains(wepToFire) 
						|| this._weaponsForNextFlam.Contains(wepToFire))
                    {
						continue;
                    }

					if (this._weaponsForNextFlam.Count + this._weaponsForNextFire.Count >= this.maxWeaponsToFire)
					{
						break;
					}

					this._weaponsForNextFlam.Add(wepToFire);
				}

				return true;
			}
			return false;
		}
    }
}
