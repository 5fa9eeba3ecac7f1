/*
 * Drives per-frame and late-frame updates for every registered weapon component. Tick stops once
 * the battle has ended. Weapons of the local player, or weapons that need full-quality rotation,
 * update every tick. Remote weapons closer than 35 by GetDistanceFromMachine also update every
 * tick. Farther remote weapons update only when the throttle interval has passed, and then receive
 * all the time accumulated since. An exception from one weapon is logged and the remaining weapons
 * still update.
 */
using System;
using System.Collections.Generic;
using Framework.ES;
using Framework.Tick;
using Svelto.DataStructures;
using Svelto.IoC;
using Simulation;
using Utility;

namespace Simulation
{
	class WeaponEngineMock : IWeaponEngine
	{}

	class WeaponEngine : IWeaponEngine, ITickable, ILateTickable, IInitialize
	{
		const float REMOTE_UPDATE_THRESHOLD = 0.04f;

		bool _battleEnded;
		float _remoteWeaponUpdateTimePassed;
		FasterList<IInternalWeapon> _weapons = new FasterList<IInternalWeapon>(16);

		[Inject(optional = true)]
		BattleEndReporter battleEndReporter { get; set; }
		[Inject(optional = true)]
		PlayerTeamsContainer teamsContainer { get; set; }
		[Inject(optional = true)]
		CameraHelper camHelper { get; set; }

		public void OnDependenciesInjected()
		{
			battleEndReporter.OnBattleEnded += HandleBattleEnded;
		}

		void HandleBattleEnded(bool isVictory)
		{
			_battleEnded = true;
		}

		public Type[] AcceptedComponents()
		{
			return new Type[] {typeof(IInternalWeapon)};
		}

		public void Add(IComponent obj)
		{
			_weapons.Add(obj as IInternalWeapon);
		}

		public void Remove(IComponent obj)
		{
			_weapons.Remove(obj as IInternalWeapon);
		}

		public void Tick(float deltaSec)
		{
			if (_battleEnded || deltaSec <= float.Epsilon)
			    return;
			_remoteWeaponUpdateTimePassed += deltaSec;


			// The interval is twice the average frame time, but at most 0.04 s. At 60 fps (about
			// 0.0167 s per frame) it is about 0.033 s; at 20 fps it is capped to 0.04 s.
			var remoteUpdateInterval = UnityEngine.Mathf.Min(TimeC.avgDeltaTime * 2, REMOTE_UPDATE_THRESHOLD);
			var doRemoteUpdate = _remoteWeaponUpdateTimePassed > remoteUpdateInterval;
			// Taken before the subtraction loop so throttled weapons receive the whole accumulated
			// time. For example, 0.05 s accumulated with a 0.033 s interval gives remoteDeltaSec
			// 0.05 and carries 0.017 s over.
			float remoteDeltaSec = _remoteWeaponUpdateTimePassed;
			while (_remoteWeaponUpdateTimePassed > remoteUpdateInterval)
			    _remoteWeaponUpdateTimePassed -= remoteUpdateInterval;

			_weapons.ForEach(wep =>
			{
				try
				{
					if (!wep.isDestroyed)
					{
						if (wep.needsFullQualityRotation || wep.OwnerID == teamsContainer.localPlayerId)
						    wep.WeaponUpdate(deltaSec);
						else if (wep.OwnerID != -1 && wep.MachineID != -1)
						{
							if (camHelper.GetDistanceFromMachine(TargetType.Player, wep.OwnerID, true) < 35f)
							    wep.WeaponUpdate(deltaSec);
							else if (doRemoteUpdate)
							    wep.WeaponUpdate(remoteDeltaSec);
						}
					}
				} catch(Exception e) {
					Utility.Console.LogError(new Exception(
						"Error updating weapon of type " + wep.GetType() + " on " + wep.OwnerID + "/" + wep.MachineID,
						e
					));
				}
			});
		}

		public void LateTick(float deltaSec)
		{
			_weapons.ForEach(wep =>
			{
				try
				{
					if (!wep.isDestroyed)
						wep.WeaponLateUpdate(deltaSec);
				}
				catch(Exception e) {
					Utility.Console.LogError(e);
				}	
			});
		}
	}
}
