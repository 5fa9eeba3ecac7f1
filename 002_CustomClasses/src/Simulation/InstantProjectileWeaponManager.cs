/*
 * Schedules firing for all instant-projectile weapons on one machine. Registered weapons are split
 * into left and right groups around their centroid, balanced, and sorted by level. Tick counts
 * down one shared refire timer and, when it expires, picks the next weapon, alternating sides and
 * rotating within each side. A weapon may shoot only when CanFire names it as that pick, which
 * also rearms the timer. The refire period comes from a table indexed by weapon count (capped at
 * six) and is scaled by a player rate-of-fire modifier. Events fire when the first weapon is added
 * and when the last is removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CustomClasses.Utils;
using Framework.ES;

namespace Simulation
{
	class InstantProjectileWeaponManager : IWeaponManager
	{
		public float actualRefirePeriod { get; set; }
		public int numberWeapons { get { return _weapons.Count; } }
		public int numberWeaponsReady { get { return _weapons.Count; } }
		public float zoomFov { get { return 45.0f; } }
		public bool allowZoom { get { return true; } }
		public bool pressedFire { get; set; }
		public bool justFired { get; set; }
		/// <summary>
		/// Fraction of the refire wait already elapsed, or 1 when there is no period; for example,
		/// period 0.45 and 0.15 remaining gives 1 - 0.333 = 0.667.
		/// </summary>
		public float reloadProgress
		{
			get { return (actualRefirePeriod == 0) ? 1.0f : Mathf.Clamp01(1 - (_refireTimeRemaining / actualRefirePeriod)); }
		}
		public CharacterInputAxis ReloadInputKey { get { return CharacterInputAxis.RELOAD_UNUSED; } }

		protected const int MAX_WEAPON_COUNT = 6;

		/// <summary>
		/// Indexed by weapon count minus one; the period is shared by the whole group, so three
		/// weapons fire one shot every 0.23 s between them.
		/// </summary>
		internal static readonly float[] groupFirePeriod = new float[] { 0.9f, 0.45f, 0.23f, 0.15f, 0.12f, 0.115f };

		List<InternalInstantProjectileWeapon> _weapons = new List<InternalInstantProjectileWeapon>();
		List<InternalInstantProjectileWeapon> _leftWeapons = new List<InternalInstantProjectileWeapon>();
		List<InternalInstantProjectileWeapon> _rightWeapons = new List<InternalInstantProjectileWeapon>();

		List<InternalInstantProjectileWeapon> _megaWeapons = new List<InternalInstantProjectileWeapon>();


        float _timeLastShot;
		/// <summary>
		/// The first shot becomes available after 0.1 s of running ticks.
		/// </summary>
		float _refireTimeRemaining = 0.1f;
		int _currentLeftWeapon;
		int _currentRightWeapon;
		int _currentMegaWeapon;
		bool _firedLeftLast;
		InternalInstantProjectileWeapon _nextWeaponToFire;
		/// <summary>
		/// Multiplies the table period; updated by the modifier listener registered in SetOwner.
		/// </summary>
		float _rofModifier = 1;
		IMachineControl machineInput;
		GameObject _gameObject;
		PlayerModifierContainer _modifierContainer;

		public event Action OnAllWeaponsDestroyed = () => { };
		public event Action OnFirstWeaponAdded = () => { };

		public InstantProjectileWeaponManager (GameObject gameObject, PlayerModifierContainer modifierContainer)
		{
			justFired = false;
			pressedFire = false;
			_gameObject = gameObject;
			_modifierContainer = modifierContainer;
		}

		public void Reload()
		{

		}

		public void SetOwner(int playerId, int machineId)
		{
			// Only playerId is used, to hook the FIRE_WEAPON_TIMEOUT modifier so rate-of-fire
			// changes recompute the period.
			_modifierContainer.AddListener(playerId, Svelto.ECS.CalculatedItem.FIRE_WEAPON_TIMEOUT, OnRofModifierChanged, false);
		}

		void OnRofModifierChanged(int modifierId, float value)
		{
			_rofModifier = value;
			UpdateRefirePeriod();
		}

		public void RegisterWeapon(InternalBaseWeapon weapon)
		{
			// Weapons of any other type are only logged and are never added.
			if (weapon is InternalInstantProjectileWeapon)
			{
				Register((InternalInstantProjectileWeapon)weapon);
			}
			else
			{
				Utility.Console.LogError("Wrong weapon type.");
			}
		}

		void Register(InternalInstantProjectileWeapon weapon)
		{
			// Checked before the add, so the event fires only on the change from zero weapons.
			if (numberWeapons == 0)
			{
                TryCatchUtil.Invoke(OnFirstWeaponAdded);
			}

			weapon.SetReady();
			_weapons.Add(weapon);

            if (weapon.Level == (int)WeaponTier.Mega)
            {
                _megaWeapons.Add(weapon);
            }

			UpdateWeaponList();
		}

		public void UnregisterWeapon(InternalBaseWeapon weapon, bool unregisterCompletely)
		{
			Unregister(weapon as InternalInstantProjectileWeapon);
		}

		void Unregister(InternalInstantProjectileWeapon weapon)
		{
			// Removing a weapon that is not held leaves the list unchanged.
			if (_weapons.Contains(weapon))
			{
				_weapons.Remove(weapon);
			}

            if (weapon.Level == (int)WeaponTier.Mega)
            {
                _megaWeapons.Remove(weapon);
            }

            UpdateWeaponList();

			// Checked after the rebuild, so the event fires when the last weapon goes.
			if (numberWeapons == 0)
			{
                TryCatchUtil.Invoke(OnAllWeaponsDestroyed);
			}
		}

		void UpdateRefirePeriod()
		{
			// For example, eight weapons clamp to six and use 0.115 times the modifier.
			int count = Math.Min(_weapons.Count, MAX_WEAPON_COUNT);
			if (count == 0)
			{
				actualRefirePeriod = 0;
				return;
			}

			// Two weapons with modifier 0.5 give 0.45 × 0.5 = 0.225 s; the result never drops
			// below 0.01 s.
			actualRefirePeriod = Math.Max(groupFirePeriod[count - 1] * _rofModifier, 0.01f);
		}

		void UpdateWeaponList()
		{
			// Every add or remove recomputes the period and rebuilds both side lists from the
			// current positions.
			UpdateRefirePeriod();

			// This calculates which weapons go on the left and which go on the right
			Vector3 sumPosition = Vector3.zero;
			int numWeapons = _weapons.Count;
			for (int i = 0; i < numWeapons; i++)
			{
				sumPosition += _weapons[i].transform.position;
			}

			// The centroid of all weapon positions, so sides are judged relative to the weapon
			// cluster rather than the machine origin.
			Vector3 weaponPosition = Vector3.zero;
			if (numWeapons > 0)
			{
				weaponPosition = sumPosition / numWeapons;
			}

			// Clearing the pending pick forces Tick to choose again from the rebuilt lists.
			_nextWeaponToFire = null;
			_rightWeapons.Clear();
			_leftWeapons.Clear();
			Vector3 right = _gameObject.transform.right;
			Vector3 forward = _gameObject.transform.forward;
			for (int i = 0; i < numWeapons; i++)
			{
				Vector3 weaponOffset = _weapons[i].transform.position - weaponPosition;
				float rightWeaponDot = Vector3.Dot(weaponOffset, right);
				float forwardWeaponDot = Vector3.Dot(weaponOffset, forward);

				// The sign along the machine's right axis picks the side; a weapon exactly on the
				// centre plane goes right if it lies forward of the centroid and left otherwise.
				if (rightWeaponDot > 0)
				{
					_rightWeapons.Add(_weapons[i]);
				}
				else if (rightWeaponDot < 0)
				{
					_leftWeapons.Add(_weapons[i]);
				}
				else if (forwardWeaponDot > 0)
				{
					_rightWeapons.Add(_weapons[i]);
				}
				else
				{
					_leftWeapons.Add(_weapons[i]);
				}
			}

			int numLeft = _leftWeapons.Count;
			int numRight = _rightWeapons.Count;
			int diff = Math.Abs(numLeft - numRight);
			// Moves weapons from the end of the larger list until the sizes differ by at most one;
			// for example, 5 left and 1 right becomes 4/2, then 3/3.
			if (diff > 1)
			{
				List<InternalInstantProjectileWeapon> smallArray = (numLeft < numRight) ? _leftWeapons : _rightWeapons;
				List<InternalInstantProjectileWeapon> bigArray = (numLeft > numRight) ? _leftWeapons : _rightWeapons;
				while (bigArray.Count > smallArray.Count + 1)
				{
					int index = bigArray.Count - 1;
					smallArray.Add(bigArray[index]);
					bigArray.RemoveAt(index);
				}
			}

			// All three lists are ordered highest level first, so each side's rotation starts with
			// its strongest weapon.
			_weapons.Sort(SortByLevel);
			_rightWeapons.Sort(SortByLevel);
			_leftWeapons.Sort(SortByLevel);
		}

		public void Tick(GameObject gameObject)
		{
			// Nothing counts down or gets picked while network time is stopped.
			if (!NetworkTime.IsRunning)
			{
				return;
			}

			float deltaTime = Time.unscaledDeltaTime;
			// Unscaled time is clamped to 0.8 s so a long frame cannot skip several refire periods
			// at once.
			deltaTime = UnityEngine.Mathf.Clamp(deltaTime, 0, 0.8f);
			
			// Looked up lazily and retried on every tick until a component is found; without one
			// the tick does nothing.
			if (machineInput == null)
			{
				FindMachineInput(gameObject);
			}

			if (machineInput == null)
			{
				return;
			}

			// The indices wrap back to zero after passing the end, and they are also clamped here
			// if the lists shrank through unregistering.
			if (_currentLeftWeapon >= _leftWeapons.Count)
			{
				_currentLeftWeapon = 0;
			}

			if (_currentRightWeapon >= _rightWeapons.Count)
			{
				_currentRightWeapon = 0;
			}
			
			if (_currentMegaWeapon >= _megaWeapons.Count)
			{
				_currentMegaWeapon = 0;
			}
			
			// The timer is frozen while the game is paused, even though the delta is unscaled.
			if (_refireTimeRemaining > 0 && Time.timeScale != 0.0f)
			{
				_refireTimeRemaining -= deltaTime;
			}
			
			// A new pick is made only when none is already waiting; the left side is chosen when
			// the right side fired last or the right side is empty.
			if (_refireTimeRemaining <= 0 && _nextWeaponToFire == null)
			{
				if ((_firedLeftLast == false || _rightWeapons.Count == 0) && _leftWeapons.Count > 0)
				{
					_nextWeaponToFire = _leftWeapons[_currentLeftWeapon++];
					_firedLeftLast = true;
				}
				else if (_rightWeapons.Count > 0)
				{
					_nextWeaponToFire = _rightWeapons[_currentRightWeapon++];
					_firedLeftLast = false;
				}

			}

			// The press state is cleared once the trigger axis falls below 0.1.
			if (machineInput.fire1 < 0.1f)
			{
				pressedFire = false;
			}

			// Reset every tick, so justFired is true only between a successful CanFire and the
			// next Tick.
			justFired = false;
		}

		void FindMachineInput(GameObject gameObject)
		{
			// loop through each of our monobehaviours, looking for the first one that implements IMachineControl
			MonoBehaviour[] components = gameObject.GetComponents<MonoBehaviour>();
			foreach (MonoBehaviour component in components)
			{
				if (component is IMachineControl)
				{
					machineInput = component as IMachineControl;
					return;
				}
			}
		}

		public virtual bool CanFire(InternalBaseWeapon checkWeapon)
		{
			// The weapon's own enabled flag is checked first, so a disabled weapon never consumes
			// the pending pick.
			return checkWeapon.FireStatusEnabled && CheckCanFire(checkWeapon as InternalInstantProjectileWeapon);
		}

		bool CheckCanFire(InternalInstantProjectileWeapon checkWeapon)
		{
			// Only the weapon chosen in Tick passes; any other weapon is refused even when the
			// timer has expired.
			if (_refireTimeRemaining <= 0 && _nextWeaponToFire == checkWeapon)
			{
				_nextWeaponToFire = null;

				// Adds whole periods until the remainder is no longer negative, which keeps the
				// overrun; for example, -0.05 plus a 0.23 period gives 0.18.
				while (_refireTimeRemaining < 0)
				{
					_refireTimeRemaining += actualRefirePeriod;
				}

				pressedFire = true;
				justFired = true;

				_timeLastShot = TimeC.time;

				return true;
			}
			
			return false;
		}
		/// <summary>
		/// Sorts in descending order of level; weapons of equal level compare as 0.
		/// </summary>
		int SortByLevel(InternalBaseWeapon a, InternalBaseWeapon b)
		{
			int aLevel = a.weaponStats.Level;
			int bLevel = b.weaponStats.Level;

			if (aLevel > bLevel)
			{
				return -1;
			}
			else if (bLevel > aLevel)
			{
				return 1;
			}

			return 0;
		}

		public void FixedTick(GameObject gameObject)
		{
			
		}
    }
}
