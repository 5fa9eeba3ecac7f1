/*
 * Keeps the local player's crosshair widgets in step with the weapons of whichever machine root is
 * active. Each machine root registers itself, and its weapon list, raycast and weapon manager are
 * stored under that manager as key; LateTick moves to another registered root when the current
 * one's object goes inactive. Each frame, accuracy and hit flags arrive through SetWeaponData, are
 * adjusted for ground contact or rail rotation, then copied into every registered crosshair, which
 * read charge and readiness back through the getters. Targeting checks combine the weaponry status
 * flags with the current raycast hit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Framework.Tick;
using Simulation;
using Svelto.IoC;
using UnityEngine;
using Utility;
using Console = Utility.Console;

// CrosshairController is for the players own local machine in local multiplayer
internal sealed class CrosshairController : ILateTickable, IInitialize
{
	/// <summary>
	/// Injected collaborators; the private getters leave them readable only inside this class.
	/// </summary>
	[Inject(true)]
	public MachineRootContainer machineRootContainer { private get; set; }

	[Inject(true)]
	public PlayerTeamsContainer playerTeamsContainer { private get; set; }

	[Inject(true)]
	public CubeHealingPropagator healingPropagator { private get; set; }

	[Inject(true)]
	public ZoomMode zoomMode { private get; set; }

	[Inject(true)]
	public PlayerMachineGroundedTester groundedTester { private get; set; }

	[Inject(true)]
	public CustomClasses.PlayerWeaponryStatus weaponryStatus { private get; set; }

	[Inject(true)]
	internal WorldSwitching worldSwitching { private get; set; }

	private GameObject _target;
	private GameObject _machineRoot;
	/// <summary>
	/// Every crosshair registered here receives the values pushed by SetWeaponData.
	/// </summary>
	private List<CrosshairBase> _crosshairs = new List<CrosshairBase>();
	private WeaponRaycast _weaponRaycast;

	/// <summary>
	/// The weapon manager of the machine root in use; it stays null until a root with a
	/// FireTimingMonoBehaviour registers, and the charge getters below need it set.
	/// </summary>
	private IWeaponManager _fireTiming;
	/// <summary>
	/// These three dictionaries share the same keys, one entry per registered weapon manager, so
	/// LateTick can swap root, weapons and raycast together.
	/// </summary>
	private Dictionary<IWeaponManager, GameObject> _allFireTimings = new Dictionary<IWeaponManager, GameObject>();
	private Dictionary<IWeaponManager, WeaponRaycast> _allWeaponRaycasts = new Dictionary<IWeaponManager, WeaponRaycast>();
	private Dictionary<IWeaponManager, List<BaseWeapon>> _allWeapons = new Dictionary<IWeaponManager, List<BaseWeapon>>();
	private List<BaseWeapon> _weapons = new List<BaseWeapon>();
	/// <summary>
	/// Taken from the first weapon; it decides whether the grounded penalty or the rail accuracy
	/// path applies in SetWeaponData.
	/// </summary>
	private CrosshairType _currentCrosshairType;

	/// <summary>
	/// Smoothed rail accuracy carried from frame to frame by UpdateRailAccuracy.
	/// </summary>
	private float _lerpedAccuracy;

	/// <summary>
	/// The events start with empty handlers so they can be raised without subscribers and without a
	/// null check.
	/// </summary>
	public event Action<bool> SetCrosshairVisibility = (b) => { };


	public event Action UpdateCrosshair = () => { };

	public event Action<bool, bool> OnCubeHit = (b, a) => { };


	public void OnDependenciesInjected()
	{
		// Calling OnStartWorldSwitch here only creates the enumerator; its body runs when the
		// world switcher iterates it.
		worldSwitching.OnBeforeWorldIsSwitching.Add(OnStartWorldSwitch());
	}


	/// <summary>
	/// Hides the crosshairs through the visibility event, then yields once.
	/// </summary>
	private IEnumerator OnStartWorldSwitch()
	{
		SetCrosshairVisibility?.Invoke(false);
		yield return null;
	}


	public void RegisterMachineRoot(GameObject root)
	{
		// The newest root always becomes current, even without a FireTimingMonoBehaviour; such a
		// root is not stored in the dictionaries, so LateTick cannot switch back to it.
		_weapons = new List<BaseWeapon>(root.GetComponentsInChildren<BaseWeapon>());
		_weaponRaycast = root.GetComponentInChildren<WeaponRaycast>();

		FireTimingMonoBehaviour weaponManager = root.GetComponent<FireTimingMonoBehaviour>();
		if(weaponManager != null)
		{
			_fireTiming = weaponManager.weaponManager;

			// Indexer assignment overwrites, so registering the same manager twice keeps only the
			// latest root, weapons and raycast.
			_allFireTimings[_fireTiming] = root;
			_allWeapons[_fireTiming] = _weapons;
			_allWeaponRaycasts[_fireTiming] = _weaponRaycast;
		}

		// The type is recomputed before subscribers are told to refresh, so they read the new
		// type.
		_currentCrosshairType = GetCrossHairType();
		UpdateCrosshair();
	}


	public void LateTick(float deltaTime)
	{
		// Does nothing until a root with a weapon manager has registered.
		if(_allFireTimings != null && _fireTiming != null)
		{
			bool forceSwitch = true;
			GameObject currentGameObjectParent;

			// if there is a reference to the current fire timing and its gameObject isn't active then we say force it to be true, we need to switch
			if(_fireTiming != null && _allFireTimings.TryGetValue(_fireTiming, out currentGameObjectParent) && currentGameObjectParent.activeInHierarchy)
			{
				forceSwitch = false;
			}

			if(forceSwitch)
			{
				// Takes the first other entry, in dictionary enumeration order, whose root is
				// active; if none is active the current manager is kept.
				foreach(var fireTimingGO in _allFireTimings)
				{
					if(_fireTiming != fireTimingGO.Key && fireTimingGO.Value.activeInHierarchy)
					{
						_fireTiming = fireTimingGO.Key;
						_weapons = _allWeapons[_fireTiming];
						_weaponRaycast = _allWeaponRaycasts[_fireTiming];

						UpdateCrosshair();
						_currentCrosshairType = GetCrossHairType();

						break;
					}
				}
			}
		}
	}


	public void UnRegisterMachineRoot(GameObject root)
	{
		// Only the raycast is dropped, and the dictionary entries stay; IsValidTargetAndInRange
		// treats a null raycast as no target.
		_weaponRaycast = null;
	}


	public void RegisterCrosshair(CrosshairBase crosshair)
	{
		_crosshairs.Add(crosshair);
	}


	public void UnRegisterCrosshair(CrosshairBase crosshair)
	{
		_crosshairs.Remove(crosshair);
	}


	public void SetWeaponData(float accuracy, bool hitCube, bool hitShields, bool healing)
	{
		// Adjustments apply only when the current machine has weapons; otherwise the incoming
		// accuracy passes through.
		if(_weapons.Count > 0)
		{
			if(_currentCrosshairType == CrosshairType.Normal)
			{
				// If I am grounded, give me a 15% accuracy reduction.
				if(groundedTester.GetPlayerMachineGrounded(1.2f))
				{
					// Example: 0.4 becomes 0.34. This grounded check passes 1.2, while the rail
					// path passes 0.5.
					accuracy *= 0.85f;
				}
			}

			// For rail crosshairs this replaces accuracy with the smoothed rotation value; other
			// types come back unchanged.
			UpdateRailAccuracy(ref accuracy);
		}

		// Resets NaN so crosshairs never receive it.
		if(float.IsNaN(accuracy))
		{
			accuracy = 0f;
		}

		// Every crosshair gets the same values, and the shield and healing flags are pushed even
		// when nothing was hit.
		foreach(CrosshairBase crosshair in _crosshairs)
		{
			crosshair.accuracy = accuracy;
			crosshair.hitCube = hitCube;
			crosshair.hitShields = hitShields;
			crosshair.isHealing = healing;
		}

		// OnCubeHit fires once for each call that reports a hit.
		if(hitCube)
		{
			OnCubeHit(hitShields, healing);
		}
	}


	public bool HasWeaponsAndWeaponsAreActive()
	{
		// Counts weapons whose objects are active in the hierarchy; because && short-circuits, the
		// firing status is queried only when at least one is active.
		int count = 0;
		foreach(BaseWeapon weapon in _weapons)
		{
			if(weapon.gameObject.activeInHierarchy)
			{
				count++;
			}
		}

		return count > 0 && weaponryStatus.GetFiringStatus(playerTeamsContainer.localPlayerId);
	}


	public bool IsValidTargetAndInRange(out TargetType hitTargetType, out bool targetIsFriend,
										bool considerFriendlyStructures = false, bool friendMustBeDamaged = true)
	{
		// Outs are set first so every return path leaves them defined; hitTargetType is then
		// overwritten from the raycast even when the result is false.
		hitTargetType = TargetType.Environment;
		targetIsFriend = false;
		// All three weaponry status gates for the local player must pass before the raycast is
		// read.
		if(!weaponryStatus.GetFiringStatus(playerTeamsContainer.localPlayerId))
		{
			return false;
		}

		if(!weaponryStatus.GetAimStatus(playerTeamsContainer.localPlayerId))
		{
			return false;
		}

		if(!weaponryStatus.GetRotationStatus(playerTeamsContainer.localPlayerId))
		{
			return false;
		}

		if(_weaponRaycast != null && _weaponRaycast.hitSomething)
		{
			int id = _weaponRaycast.hitTargetId;
			hitTargetType = _weaponRaycast.hitTargetType;
			Rigidbody rigidBody = _weaponRaycast.targetRigidbody;

			// Environment hits, hits without a rigidbody and targets beyond every weapon's range
			// are rejected.
			if(hitTargetType != TargetType.Environment &&
				rigidBody != null &&
				IsInRangeOfAnyWeapon())
			{
				try
				{
					targetIsFriend = playerTeamsContainer.IsOnMyTeam(hitTargetType, id);
					// Friendly non-player targets are refused unless considerFriendlyStructures is
					// set; friendly players fall through to the heal check.
					if(!considerFriendlyStructures && targetIsFriend && hitTargetType != TargetType.Player)
					{
						return false;
					}

					// With friendMustBeDamaged set, a friend counts only when the healing
					// propagator reports it can be healed.
					if(targetIsFriend && friendMustBeDamaged)
					{
						if(!healingPropagator.PlayerCanBeHealed(hitTargetType, id))
						{
							return false;
						}
					}

					// Last, excludes the local player's own machine.
					return !playerTeamsContainer.IsMe(id, TargetType.Player);
				}
				catch(Exception ex)
				{
					// A failure in the team or heal lookups is logged with the hit type and id,
					// and the method then returns false.
					Console.LogError(string.Format("Error in IsValidTargetAndInRange. hitType: {0}. playerFromRoot: {1}", hitTargetType, id));
					Debug.LogException(ex);
				}
			}
		}

		return false;
	}


	/// <summary>
	/// True if any weapon, active or not, is farther from the raycast point than its projectile
	/// range; comparing squared lengths avoids a square root. Failed status gates also count as out
	/// of range.
	/// </summary>
	private bool IsOutOfRange()
	{
		if(!weaponryStatus.GetFiringStatus(playerTeamsContainer.localPlayerId))
		{
			return true;
		}

		if(!weaponryStatus.GetAimStatus(playerTeamsContainer.localPlayerId))
		{
			return true;
		}

		if(!weaponryStatus.GetRotationStatus(playerTeamsContainer.localPlayerId))
		{
			return true;
		}

		for(int i = 0; i < _weapons.Count; i++)
		{
			BaseWeapon weapon = _weapons[i];

			// Handle this case anyway. It should not occur in normal gameplay
			if(weapon == null)
			{
				// Removing at i and stepping i back keeps the element that shifts into slot i from
				// being skipped.
				_weapons.RemoveAt(i--);
				continue;
			}

			if((_weaponRaycast.targetPoint - weapon.transform.position).sqrMagnitude > weapon.WeaponStats.ProjectileRange * weapon.WeaponStats.ProjectileRange)
			{
				return true;
			}
		}

		return false;
	}


	/// <summary>
	/// True as soon as one active weapon reaches the target point; the caller checks that
	/// _weaponRaycast is non-null. Example: range 100 with the point 80 away passes.
	/// </summary>
	private bool IsInRangeOfAnyWeapon()
	{
		if(!weaponryStatus.GetFiringStatus(playerTeamsContainer.localPlayerId))
		{
			return false;
		}

		if(!weaponryStatus.GetAimStatus(playerTeamsContainer.localPlayerId))
		{
			return false;
		}

		if(!weaponryStatus.GetRotationStatus(playerTeamsContainer.localPlayerId))
		{
			return false;
		}

		for(int i = 0; i < _weapons.Count; i++)
		{
			BaseWeapon weapon = _weapons[i];

			// Handle this case anyway. It should not occur in normal gameplay
			if(weapon == null)
			{
				// Same in-place removal of null weapons as in IsOutOfRange.
				_weapons.RemoveAt(i--);
				continue;
			}

			if(weapon.gameObject.activeInHierarchy && Vector3.Distance(_weaponRaycast.targetPoint, weapon.transform.position) <= weapon.WeaponStats.ProjectileRange)
			{
				return true;
			}
		}

		return false;
	}


	private void UpdateRailAccuracy(ref float accuracy)
	{
		if(_currentCrosshairType != CrosshairType.Rail)
		{
			return;
		}

		// if we're not actually on the floor, dont update the accuracy
		if(!groundedTester.GetPlayerMachineGrounded(0.5f))
		{
			// While airborne, the smoothed value is reset to the incoming accuracy, so smoothing
			// restarts from it on landing.
			_lerpedAccuracy = accuracy;
			return;
		}

		// Work out our accuracy from our rail guns rotation velocity
		float weaponRotationVelocity = 0f;
		float count = 0f;

		// The foreach casts every weapon to RailGun, so this path expects the whole list to hold
		// rail guns, not only the first weapon that chose the type; only activeSelf guns are
		// counted.
		foreach(RailGun gun in _weapons)
		{
			if(gun.gameObject.activeSelf)
			{
				//We want the maximum accuracy to be an addition of 75%.
				weaponRotationVelocity += gun.GetRotationVelocity();
				count++;
			}
		}

		// accuracy should be between o and ~0.75 (not quite there in testing, but these values may need to be minimally tweaked)
		float calculatedAccuracy = 0f;
		if(count != 0f)
		{
			// Example: two active guns at 3600 and 10800 average 7200, which divides to 0.5 and is
			// capped to 0.375.
			calculatedAccuracy = Mathf.Clamp01((weaponRotationVelocity / count) / 14400f);
			calculatedAccuracy *= 0.75f; // cap should be 75%
		}

		const float lerpSpeed = 48f;

		//Lerp towards our calculated value
		_lerpedAccuracy = Mathf.Lerp(_lerpedAccuracy, calculatedAccuracy, lerpSpeed * TimeC.deltaTime);
		// Mathf.Lerp clamps its factor at 1, so any frame lasting 1/48 s or longer jumps straight
		// to the target; at 1/60 s the factor is 0.8.
		accuracy = _lerpedAccuracy;
	}


	/// <summary>
	/// Only the first weapon decides the type; checks run in the order written, and an empty list
	/// or no match gives Normal.
	/// </summary>
	public CrosshairType GetCrossHairType()
	{
		if(_weapons.Count == 0)
		{
			return CrosshairType.Normal;
		}

		if(_weapons[0] is InstantProjectileWeapon)
		{
			return CrosshairType.Normal;
		}

		if(_weapons[0] is PlasmaCannon)
		{
			return CrosshairType.Plasma;
		}

		if(_weapons[0] is RailGun)
		{
			return CrosshairType.Rail;
		}

		if(_weapons[0] is NanoBeam)
		{
			return CrosshairType.NanoBeam;
		}

		return CrosshairType.Normal;
	}

	/// <summary>
	/// This getter and the three below read the current weapon manager, so a root with a
	/// FireTimingMonoBehaviour must have registered first.
	/// </summary>
	public float GetChargeAmount()
	{
		return _fireTiming.reloadProgress;
	}


	public int GetNumberWeaponsReady()
	{
		return _fireTiming.numberWeaponsReady;
	}


	public int GetWeaponCount()
	{
		return _weapons.Count;
	}


	public bool IsCharging()
	{
		return _fireTiming.reloadProgress > 0;
	}

	public bool IsZoomed()
	{
		return zoomMode.zoomed;
	}
}
