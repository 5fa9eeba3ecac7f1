/*
 * Sits on a machine root, gathers the weapon accuracy trackers under it and, on every tick while
 * enabled, merges their state into one report for the crosshair controller. Accuracy is the
 * highest value among living weapons, a hit by any weapon counts, and a healing hit overrides
 * shields. Start registers the root with the controller, and OnDestroy unregisters it.
 */
using System.Collections.Generic;
using UnityEngine;
using Framework.Tick;
using Svelto.IoC;

public sealed class CrosshairWeaponTracker : MonoBehaviour, ITickable
{
	[Inject(true)]
	internal CrosshairController crosshair { private get; set; }

	List<WeaponAccuracyTrackerInternal> _weapons = new List<WeaponAccuracyTrackerInternal>();
	float _accuracy;
	bool _hitLastFrame;


	void Start()
	{
		// Unity runs OnEnable before Start, so ticks that come before Start see an empty list and
		// report zero accuracy and no hit.
		WeaponAccuracyTracker[] weaponsAccuracyTrackers = GetComponentsInChildren<WeaponAccuracyTracker>();
		for(int i = 0; i < weaponsAccuracyTrackers.Length; i++)
		{
			_weapons.Add(weaponsAccuracyTrackers[i].accuracyTracker);
		}

		crosshair.RegisterMachineRoot(gameObject);
	}


	private void OnEnable()
	{
		TickBehaviour.Instance.Add(this);
	}


	private void OnDisable()
	{
		TickBehaviour.Instance.Remove(this);
	}


	public void Tick(float deltaSec)
	{
		_accuracy = 0f;
		_hitLastFrame = false;
		bool hitShields = false;
		bool healing = false;

		try
		{
			foreach(WeaponAccuracyTrackerInternal weapon in _weapons)
			{
				if(!weapon.IsDestroyed())
				{
					_accuracy = Mathf.Max(weapon.accuracyValueForCrosshair, _accuracy);
					_hitLastFrame |= weapon.hitLastFrame;
					// A healing hit ends the loop, so weapons after it add no accuracy or hit, and
					// shields are cleared.
					if(weapon.hitLastFrame)
					{
						if(weapon.healedLastFrame)
						{
							healing = true;
							hitShields = false;
							break;
						}

						if(weapon.lastFrameHitCube == null)
						{
							Debug.LogError("[" + GetType().Name + "] `lastFrameHitCube` is null but `hitLastFrame` " +
							               "returned true.");
						}
						else if(weapon.lastFrameHitCube.shields > 0)
						{
							hitShields = true;
						}
					}
				}
			}

			crosshair.SetWeaponData(_accuracy, _hitLastFrame, hitShields, healing);
		}
		catch(System.Exception e)
		{
			// Any exception is logged and kept inside Tick; SetWeaponData is skipped for that
			// tick.
			Utility.Console.LogError(e);
		}
	}


	private void OnDestroy()
	{
		crosshair.UnRegisterMachineRoot(gameObject);
	}
}
