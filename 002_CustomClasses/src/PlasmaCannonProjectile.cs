/*
 * Runs a plasma cannon shot's trail light and trail sound on top of the shared projectile base.
 * SetProjectileParameters sets up an optional point light, coloured by the owner's team, and
 * starts a looping sound chosen by level. PhysicsTick then flickers the light on each physics
 * step, scaled by a multiplier that OnUpdateFadeSFX sets from travel progress. A static counter
 * shared by every instance switches lights off once too many projectiles are active.
 */
using System.Collections;
using CustomClasses;
using CustomClasses.Weapons;
using Fabric;
using Framework.Tick;
using UnityEngine;

internal static class PlasmaCannonProjectileData
{
	internal const int MAX_LIGHTS = 18;

	internal const int MAX_LIGHTS_LQ = 12;

	/// <summary>
	/// Shared by all instances; raised and lowered only through the _counted guard in the enable,
	/// disable and destroy handlers.
	/// </summary>
	internal static int ActiveProjectileCount;

	internal static readonly string TrailSoundLvl1 = "PlasmaTrail_lvl01";

	internal static readonly string TrailSoundLvl2 = "PlasmaTrail_lvl02";

	internal static readonly string TrailSoundLvl3 = "PlasmaTrail_lvl03";

	internal static readonly string TrailSoundLvl4 = "PlasmaTrail_lvl04";

	internal static readonly string TrailSoundLvl5 = "PlasmaTrail_lvl05";

	internal static void Reset()
	{
		ActiveProjectileCount = 0;
	}
}
internal class PlasmaCannonProjectile : ProjectileBase, IPhysicallyTickable
{
	private const float PREDICTION_BONUS = 0.060666673f;

	private const float PREDICTION_BONUS_MEGA = 0.13786502f;

	private const float START_SFX_FADE_TIME_RATIO = 0.6f;

	private float _lightMult = 1f;

	private Light _light;

	/// <summary>
	/// True while this instance is included in ActiveProjectileCount, so each projectile adds at
	/// most one and removes only what it added.
	/// </summary>
	private bool _counted;

	internal override void SetProjectileParameters(bool reportDamage, Vector3 initPosition, Vector3 initVel, IProjectileWeapon firingWeapon, bool isEnemy, int ownerId, int level, bool isMega, float timeOffset)
	{
		base.SetProjectileParameters(reportDamage, initPosition, initVel, firingWeapon, isEnemy, ownerId, level, isMega, timeOffset);
		_sfxFadeTimeRatio = START_SFX_FADE_TIME_RATIO;
		_predictionBonusAmount = PREDICTION_BONUS;
		if (_isMegaProjectile)
		{
			_predictionBonusAmount = PREDICTION_BONUS_MEGA;
		}
		if (Config.Current.Graphics.Lighting.PlasmaTrailLights)
		{
			int num = QualitySettingsUtility.qualityLevel;
			if (num > 2)
			{
				// Repeated calls on the same object reuse its existing Light rather than stacking
				// another component.
				Light light = base.gameObject.GetComponent<Light>();
				if (light == null)
				{
					light = base.gameObject.AddComponent<Light>();
				}
				int num2 = PlasmaCannonProjectileData.MAX_LIGHTS;
				if (num < 3)
				{
					num2 = PlasmaCannonProjectileData.MAX_LIGHTS_LQ;
				}
				// Caps lit projectiles: with a cap of 18, the light stays on while up to 18
				// projectiles are counted and turns off at 19.
				if (PlasmaCannonProjectileData.ActiveProjectileCount > num2)
				{
					light.enabled = false;
				}
				else
				{
					int playerTeam = _playerTeamsContainer.GetPlayerTeam(TargetType.Player, _ownerId);
					light.enabled = true;
					// Shadows are cast only above quality level 4, and only when IsMe reports the
					// owner.
					if (num > 4 && _playerTeamsContainer.IsMe(_ownerId, TargetType.Player))
					{
						light.shadows = LightShadows.Hard;
						light.shadowStrength = 1f;
						light.shadowBias = 0.02f;
					}
					else
					{
						light.shadows = LightShadows.None;
					}
					// Team value 250 skips team colouring and uses plain yellow.
					if (playerTeam == 250)
					{
						light.color = Color.yellow;
					}
					else
					{
						TeamColourUtility.ColourLight(_isEnemy, light, playerTeam);
						light.color = Color.Lerp(light.color, Color.white, 0.09f);
					}
					_light = light;
				}
			}
		}
		StartAudio();
	}

	public virtual void PhysicsTick(float deltaSec)
	{
		if (_light != null && _light.enabled)
		{
			// Random flicker: with _lightMult 1 and a roll of 1.2, range becomes 6 and intensity
			// 4.8.
			float num = Random.Range(0.75f, 1.25f) * _lightMult;
			_light.range = 5f * num;
			_light.intensity = 4f * num;
		}
	}

	protected override void OnUpdateFadeSFX(float travelRatio)
	{
		if (LobbyClientUnity.nightBattle)
		{
			// At night the multiplier is raised by an eighth, so a travelRatio of 0.8 gives 0.9.
			_lightMult = travelRatio * 1.125f;
		}
		else
		{
			_lightMult = travelRatio;
		}
	}

	protected override void ResetSFX()
	{
		StopAudio();
		base.ResetSFX();
	}

	private IEnumerator PlayAfterDelay(float delay, System.Action callback)
	{
		if (delay > 0f)
		{
			yield return WaitCache.GetWait(delay);
		}
		callback();
	}

	protected override void OnProjectileEnable()
	{
		TickBehaviour.Instance.AddPhysical(this);
		if (!_counted)
		{
			PlasmaCannonProjectileData.ActiveProjectileCount++;
			_counted = true;
		}
	}

	protected override void OnProjectileDisable()
	{
		TickBehaviour.Instance.RemovePhysical(this);
		if (_counted)
		{
			PlasmaCannonProjectileData.ActiveProjectileCount--;
			_counted = false;
		}
	}

	private void OnDestroy()
	{
		// Covers destruction while still enabled, so the shared count does not stay raised.
		if (_counted)
		{
			PlasmaCannonProjectileData.ActiveProjectileCount--;
			_counted = false;
		}
	}

	protected virtual string GetTrailEventName()
	{
		// Levels pair up onto five sounds. Level 11 shares the level 7–8 sound, and any unlisted
		// level, such as 0 or 12, falls back to the first.
		switch (_level)
		{
		case 1:
		case 2:
			return PlasmaCannonProjectileData.TrailSoundLvl1;
		case 3:
		case 4:
			return PlasmaCannonProjectileData.TrailSoundLvl2;
		case 5:
		case 6:
			return PlasmaCannonProjectileData.TrailSoundLvl3;
		case 7:
		case 8:
		case 11:
			return PlasmaCannonProjectileData.TrailSoundLvl4;
		case 9:
		case 10:
			return PlasmaCannonProjectileData.TrailSoundLvl5;
		default:
			return PlasmaCannonProjectileData.TrailSoundLvl1;
		}
	}

	protected virtual void StartAudio()
	{
		string trailEventName = GetTrailEventName();
		Fabric.EventManager.Instance.PostEvent(trailEventName, EventAction.PlaySound, base.gameObject);
		// Mega shots play the same trail event at two-thirds volume.
		if (_isMegaProjectile)
		{
			Fabric.EventManager.Instance.PostEvent(trailEventName, EventAction.SetVolume, 0.667f, base.gameObject);
		}
		else
		{
			Fabric.EventManager.Instance.PostEvent(trailEventName, EventAction.SetVolume, 1f, base.gameObject);
		}
	}

	protected virtual void StopAudio()
	{
		// Stops the event for the current _level, so it matches the one started only if _level has
		// not changed since StartAudio.
		Fabric.EventManager.Instance.PostEvent(GetTrailEventName(), EventAction.StopSound, base.gameObject);
	}
}
