/*
 * Chooses and builds the weapon manager for one robot's weapon group by comparing the weapon Type
 * exactly against four weapon classes, so a subclass of a listed class matches none of them. Enemy
 * robots and the local player get different manager classes. The enemy path first strips
 * TrajectoryVisualizer components from the weapons. The local-player path registers the new
 * manager with the system context and the overclocker engine when it implements their interfaces.
 * Both paths throw when no class matches, and the injected services must be set before either
 * build method is called, since only these methods read them.
 */
using System;
using CustomClasses;
using CustomClasses.ReplaySystem;
using CustomClasses.Simulation.RobotSwitching;
using Framework.ES;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
	internal class WeaponFireManagerFactory
	{
		/// <summary>
		/// Injected services have private getters; they are only read here to pass into the
		/// managers that need them.
		/// </summary>
		[Inject(true)]
		public IEntitySystemContext systemContext { private get; set; }

		[Inject(true)]
		public OverclockerEffectsManager overclockerEngine { private get; set; }

		[Inject(true)]
		public PlayerModifierContainer modifierContainer { private get; set; }

		[Inject(true)]
		public MachineSwitchDispatcher switchDispatcher { private get; set; }

		[Inject(true)]
		public PlayerTeamsContainer playerTeamsContainer { private get; set; }

		[Inject(true)]
		public RigidbodyDataContainer rigidbodyDataContainer { private get; set; }

		[Inject(true)]
		public CubeHealingPropagator cubeHealingPropagator { private get; set; }

		[Inject(true)]
		public IReplayPlayer replayPlayer { private get; set; }

		[Inject(true)]
		public IReplayRecorder replayRecorder { private get; set; }

		/// <summary>
		/// Builds a manager for a robot that is not the local player; only the plasma manager
		/// receives the robot class, reduced to whether it is a megabot.
		/// </summary>
		public IWeaponManager BuildForEnemy(Type weaponType, BaseWeapon[] weapons, FireTimingMonoBehaviour fireTimingMonoBehaviour, in RobotClass robotClass)
		{
			BaseWeapon[] array = weapons;
			foreach (BaseWeapon baseWeapon in array)
			{
				// Trajectory visualizers are destroyed on every child of each enemy weapon;
				// Unity's Destroy takes effect at the end of the frame, not immediately.
				TrajectoryVisualizer[] componentsInChildren = baseWeapon.GetComponentsInChildren<TrajectoryVisualizer>();
				for (int i = 0; i < componentsInChildren.Length; i++)
				{
					UnityEngine.Object.Destroy(componentsInChildren[i]);
				}
			}
			IWeaponManager weaponManager = null;
			if (weaponType == typeof(InstantProjectileWeapon))
			{
				weaponManager = new InstantProjectileWeaponManager(fireTimingMonoBehaviour.gameObject, modifierContainer);
			}
			else if (weaponType == typeof(PlasmaCannon))
			{
				weaponManager = new PlasmaCannonWeaponManager(playerTeamsContainer, modifierContainer, replayRecorder, replayPlayer, RobotClassUtility.IsMegabot(robotClass));
			}
			else if (weaponType == typeof(RailGun))
			{
				weaponManager = new RailGunWeaponManager(fireTimingMonoBehaviour);
			}
			else if (weaponType == typeof(NanoBeam))
			{
				weaponManager = new NanoBeamWeaponManager();
			}
			// Reached with null when the type matched none of the four branches.
			if (weaponManager == null)
			{
				throw new Exception($"Unrecognised weapon manager for type {weaponType}");
			}
			return weaponManager;
		}

		/// <summary>
		/// Player-side counterpart of BuildForEnemy: different manager classes, and trajectory
		/// visualizers are left in place.
		/// </summary>
		public IWeaponManager BuildForLocalPlayer(Type weaponType, BaseWeapon[] weapons, FireTimingMonoBehaviour fireTimingMonoBehaviour, in RobotClass robotClass)
		{
			IWeaponManager weaponManager = null;
			if (weaponType == typeof(InstantProjectileWeapon))
			{
				weaponManager = new InstantProjectileWeaponManagerPlayer(fireTimingMonoBehaviour.gameObject, modifierContainer);
			}
			else if (weaponType == typeof(PlasmaCannon))
			{
				// Every weapon is checked for the AprilFoolsWeaponPlasmaTX2 tag; if any weapon
				// carries it, that variant is built, otherwise the null check below falls back to
				// the standard player plasma manager.
				foreach (BaseWeapon baseWeapon in weapons)
				{
					CustomTag customTag = baseWeapon.gameObject.GetComponent<CustomTag>();
					if (customTag != null && customTag.Tag == CustomTagEnum.AprilFoolsWeaponPlasmaTX2)
					{
						weaponManager = new PlasmaCannonWeaponManagerPlayerAprilFools(switchDispatcher, playerTeamsContainer, modifierContainer, replayRecorder, replayPlayer, RobotClassUtility.IsMegabot(robotClass));
					}
				}
				if (weaponManager == null)
				{
					weaponManager = new PlasmaCannonWeaponManagerPlayer(switchDispatcher, playerTeamsContainer, modifierContainer, replayRecorder, replayPlayer, RobotClassUtility.IsMegabot(robotClass));
				}
			}
			else if (weaponType == typeof(RailGun))
			{
				weaponManager = new RailGunWeaponManagerPlayer(fireTimingMonoBehaviour);
			}
			else if (weaponType == typeof(NanoBeam))
			{
				weaponManager = new NanoBeamWeaponManagerPlayer(playerTeamsContainer, rigidbodyDataContainer, cubeHealingPropagator);
			}
			if (weaponManager == null)
			{
				throw new Exception($"Unrecognised weapon manager for type {weaponType}");
			}
			// Only local-player managers are registered; a manager implementing both interfaces is
			// added to the system context and to the overclocker engine.
			if (weaponManager is IComponent)
			{
				systemContext.AddComponent(weaponManager as IComponent);
			}
			if (weaponManager is IOverclockable)
			{
				overclockerEngine.AddComponent(weaponManager as IOverclockable);
			}
			return weaponManager;
		}
	}
}
