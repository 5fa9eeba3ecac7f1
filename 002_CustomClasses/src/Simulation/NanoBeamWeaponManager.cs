/*
 * Manages a group of nano beam weapons for one machine and turns two fire inputs into per-tick
 * fire calls. Registered beams are kept in a list, and up to six of the first ones are copied into
 * a firing set whenever registration changes. Each fixed tick finds the machine's input component
 * if it is not known yet, rebuilds the firing set if flagged, moves each button through a
 * press/hold/release cycle, and fires the set. The first button takes priority over the second,
 * and the second fires with auto-aim. Tick separately runs every registered beam's own update.
 */
using System;
using System.Collections.Generic;
using Svelto.DataStructures;
using UnityEngine;

namespace Simulation
{
	internal class NanoBeamWeaponManager : IWeaponManager
	{
		/// <summary>
		/// A button becomes First on the tick it is pressed, Firing while held, Last on the tick it
		/// is released, then NotFiring.
		/// </summary>
		protected enum FireStatus
		{
			First,
			Firing,
			Last,
			NotFiring
		}
		protected FireStatus button1 = FireStatus.NotFiring;
		protected FireStatus button2 = FireStatus.NotFiring;
		/// <summary>
		/// Caps the size of the firing set: with 8 registered beams, only the first 6 in the list
		/// fire.
		/// </summary>
		const int MAX_WEAPON_COUNT = 6;
		
		public IMachineControl machineInput	{ private get; set; }
		
		public float actualRefirePeriod
		{
			get { return 0f; }
		}

		public float reloadProgress
		{
			get { return 0f; }
		}

		public int numberWeapons
		{
			get { return _weapons.Count; }
		}
		
		public int numberWeaponsReady
		{
			get { return 0; }
		}

		public float zoomFov
		{
			get { return 60f; }
		}

		public bool allowZoom
		{
			get { return false; }
		}

		public bool pressedFire
		{
			get { return true; }
		}
		
		public bool justFired
		{
			get { return true; }
		}
		
		public CharacterInputAxis ReloadInputKey
		{
			get { return CharacterInputAxis.TOGGLE_NANO_SMART_AIM; }
		}
		
		public event Action OnAllWeaponsDestroyed = delegate {};
		public event Action OnFirstWeaponAdded = delegate {};
		
		protected FasterList<InternalNanoBeam> _weapons = new FasterList<InternalNanoBeam>();
		HashSet<InternalNanoBeam> _firingWeapons = new HashSet<InternalNanoBeam>();
		/// <summary>
		/// Set on every register and unregister, so the firing set is rebuilt on the next FixedTick
		/// rather than at once.
		/// </summary>
		bool _firingWeaponsNeedUpdate;
		
		public void RegisterWeapon(InternalBaseWeapon weapon)
		{
			var nanoBeam = weapon as InternalNanoBeam;
			if (nanoBeam != null)
			{
				// Checked before the add, so the event is raised only when the list goes from
				// empty to one beam.
				if (numberWeapons == 0)
					CustomClasses.Utils.TryCatchUtil.Invoke(OnFirstWeaponAdded);
				
				nanoBeam.SetReady();
				_weapons.Add(nanoBeam);
				
				_firingWeaponsNeedUpdate = true;
			}
			else
			{
				Utility.Console.LogError("Wrong weapon type.");
			}
		}
		
		public void UnregisterWeapon(InternalBaseWeapon weapon, bool unregisterCompletely)
		{
			_weapons.UnorderredRemove(weapon as InternalNanoBeam);
			// The firing set keeps the removed beam until the next FixedTick rebuilds it.
			_firingWeaponsNeedUpdate = true;
			if (numberWeapons == 0)
			{
				CustomClasses.Utils.TryCatchUtil.Invoke(OnAllWeaponsDestroyed);
			}
		}

		public void SetOwner(int playerId, int machineId)
		{
			// not needed
		}
		
		public virtual bool CanFire(InternalBaseWeapon checkWeapon)
		{
			return NetworkTime.IsRunning;
		}

		public virtual void Reload()
		{
		
		}
		
		public void Tick(GameObject gameObject)
		{
			foreach (var weapon in _weapons)
			{
				weapon.NanoUpdateTick();
			}
		}
		
		public virtual void FixedTick(GameObject gameObject)
		{
			// Nothing happens during replay, and the input lookup is retried on every tick until a
			// component is found.
			if (WorldSwitching.GetGameState() == GameState.SimulationReplay)
				return;

			if (machineInput == null)
				FindMachineInput(gameObject);

			if (machineInput == null)
				return;

			if (_firingWeaponsNeedUpdate)
				ChooseWeaponsToFire();
			
			if (_weapons.Count > 0)
			{
				// When firing is not allowed, a held button is moved to Last so its beams still
				// get a last-shot call, and any other button becomes NotFiring; UpdateWeapons
				// still runs afterwards.
				if (CanFire(null) == false)
				{
					if (IsFiring(button1))
						button1 = FireStatus.Last;
					else
						button1 = FireStatus.NotFiring;

					if (IsFiring(button2))
						button2 = FireStatus.Last;
					else
						button2 = FireStatus.NotFiring;
				}
				else
				{
					UpdateInput();
				}
				
				UpdateWeapons();
			}
		}

		protected bool IsFiring(FireStatus status)
		{
			return status == FireStatus.First || status == FireStatus.Firing;
		}
		
		void UpdateInput()
		{
			// Example: pressed on tick 1 gives First, still pressed on tick 2 gives Firing,
			// released on tick 3 gives Last, and still released on tick 4 gives NotFiring.
			if (Fire1Pressed() && IsFiring(button1) == false)
				button1 = FireStatus.First;
			else if (Fire1Pressed() && IsFiring(button1))
				button1 = FireStatus.Firing;
			else if (Fire1Pressed() == false && IsFiring(button1))
				button1 = FireStatus.Last;
			else
				button1 = FireStatus.NotFiring;
			
			if (Fire2Pressed() && IsFiring(button2) == false)
				button2 = FireStatus.First;
			else if (Fire2Pressed() && IsFiring(button2))
				button2 = FireStatus.Firing;
			else if (Fire2Pressed() == false && IsFiring(button2))
				button2 = FireStatus.Last;
			else
				button2 = FireStatus.NotFiring;
		}

		void UpdateWeapons()
		{
			// Button 2 drives the weapons only while button 1 is fully NotFiring, and its shots
			// pass autoaim true; even a button 1 Last state takes the tick.
			if (button1 == FireStatus.NotFiring)
			{
				if (button2 == FireStatus.First)
					FireWeapons(true, false, true);
				else if (button2 == FireStatus.Firing)
					FireWeapons(false, false, true);
				else if (button2 == FireStatus.Last)
					FireWeapons(false, true, true);
			}
			else
			{
				if (button1 == FireStatus.First)
					FireWeapons(true, false, false);
				else if (button1 == FireStatus.Firing)
					FireWeapons(false, false, false);
				else if (button1 == FireStatus.Last)
					FireWeapons(false, true, false);
			}
		}
		
		void ChooseWeaponsToFire()
		{
			_firingWeapons.Clear();
			
			int toAdd = Mathf.Min(_weapons.Count, MAX_WEAPON_COUNT);
			for (int i = 0; i < toAdd; ++i)
				_firingWeapons.Add(_weapons[i]);
			
			_firingWeaponsNeedUpdate = false;
		}
		
		void FireWeapons(bool firstShot, bool lastShot, bool autoaim)
		{
			foreach (var weapon in _firingWeapons)
			{
				// A beam that is not firing yet but gets a mid-stream call, for example one added
				// to the set while a button is held, is given firstShot true so it starts a new
				// burst.
				if (weapon.isFiring == false && firstShot == false && lastShot == false)
					weapon.FireWeapon(true, lastShot, autoaim);
				else
					weapon.FireWeapon(firstShot, lastShot, autoaim);
			}
		}
		
		protected virtual bool Fire1Pressed()
		{
			return machineInput.fire1 > 0.0f;
		}
		
		protected virtual bool Fire2Pressed ()
		{
			return machineInput.fire2 > 0.0f;
		}

		void FindMachineInput(GameObject gameObject)
		{
			// Takes the first MonoBehaviour on the object that implements IMachineControl; if
			// there is none, machineInput stays null and FixedTick returns early.
			var co = gameObject.GetComponents<MonoBehaviour>();
			foreach (var c in co)
			{
				if (c is IMachineControl)
				{
					machineInput = c as IMachineControl;
					return;
				}
			}
		}
	}
}
