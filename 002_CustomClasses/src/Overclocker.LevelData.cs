/*
 * Immutable set of numeric stats: one uint clock-cycle requirement plus float values for weapons,
 * movement parts, electroplate, radar, jammer, receiver, respawn, damage resistance and helium
 * drag. Every field is public readonly and is set only inside the two internal constructors. Code
 * outside the assembly can read instances but cannot create them. The main constructor takes each
 * value positionally and derives legValidRadius from the leg working speed. The copy constructor
 * duplicates an existing instance field by field, including that derived value.
 */
using UnityEngine;

public class OverclockerLevelData
{
	/// <summary>
	/// The only integer field; every other stat is a float.
	/// </summary>
	public readonly uint clockCyclesRequired;

	public readonly float smgNearDamage;
	public readonly float smgFarDamage;
	public readonly float plasmaFireRate;
	public readonly float plasmaBlastRadius;

	public readonly float railgunAccuracyRecovery;
	public readonly float railgunAccuracyDecayTime;
	public readonly float railgunDamage;
	public readonly float railFireDelay;

	public readonly float teslaDamage;

	public readonly float nanoHealPower;
	public readonly float nanoDamagePower;
	public readonly float nanoRange;

	public readonly float wheelTopSpeed;
	public readonly float caterpillarTrackTopSpeed;
	public readonly float hoverbladeTopSpeed;
	public readonly float hoverbladeTopSpeedHeavy;
	public readonly float thrusterTopSpeed;
	public readonly float rotorTopSpeed;
	
	public readonly float legCarryingMass;
	public readonly float legJumpHeight;

	public readonly float electroplateRechargeTime;

	public readonly float radarRange;
	public readonly float radarPower;

	public readonly float jammerPower;

	public readonly float receiverRange;

	public readonly float respawnCooldown;

	public readonly float aerofoilTopSpeed;
	public readonly float aerofoilMaxCeiling;
	public readonly float plasmaDamage;

	public readonly float electroplateShield;

	/// <summary>
	/// Filled from the constructor parameter named _damageRes.
	/// </summary>
	public readonly float damageResistance;

	/// <summary>
	/// These two are filled from the _walkerLegMaxLateralSpeed and _walkerLegMaxWorkingSpeed
	/// parameters.
	/// </summary>
	public readonly float legMaxLateralSpeed;
	public readonly float legMaxWorkingSpeed;
	/// <summary>
	/// Not a constructor parameter; the constructor computes it from the leg working speed.
	/// </summary>
	public readonly float legValidRadius;

	public readonly float activeHeliumDragLightweight;
	public readonly float activeHeliumDragHeavyweight;

    /// <summary>
    /// Parameters follow the field declaration order, minus legValidRadius. Nearly all of them are
    /// float, so an argument passed in the wrong slot compiles silently and only shows up as a
    /// wrong stat. Any new field needs a parameter here and a matching line in the copy
    /// constructor.
    /// </summary>
    internal OverclockerLevelData(uint _clockCyclesRequired,
								float _smgNearDamage,
								float _smgFarDamage,
								float _plasmaFireRate,
								float _plasmaBlastRadius,
								float _railgunAccuracyRecovery,
								float _railgunAccuracyDecayTime,
								float _railgunDamage,
								float _railFireDelay,
								float _teslaDamage,
								float _nanoHealPower,
								float _nanoDamagePower,
								float _nanoRange,
								float _wheelTopSpeed,
								float _caterpillarTrackTopSpeed,
								float _hoverbladeTopSpeed,
								float _hoverbladeTopSpeedHeavy,
								float _thrusterTopSpeed,
								float _rotorTopSpeed,
								float _legCarryingMass,
								float _legJumpHeight,
								float _electroplateRechargeTime,
								float _radarRange,
								float _radarPower,
								float _jammerPower,
								float _receiverRange,
								float _respawnCooldown,
								float _aerofoilTopSpeed,
								float _aerofoilMaxCeiling,
								float _plasmaDamage,
								float _electroplateShield,
								float _damageRes,
								float _walkerLegMaxLateralSpeed,
								float _walkerLegMaxWorkingSpeed,
								float _activeHeliumDragLightweight,
								float _activeHeliumDragHeavyweight)
    {
        this.clockCyclesRequired = _clockCyclesRequired;

        this.smgNearDamage = _smgNearDamage;
        this.smgFarDamage  = _smgFarDamage;
        this.plasmaFireRate = _plasmaFireRate;
        this.plasmaBlastRadius = _plasmaBlastRadius;

        this.railgunAccuracyRecovery = _railgunAccuracyRecovery;
        this.railgunAccuracyDecayTime = _railgunAccuracyDecayTime;
		this.railgunDamage = _railgunDamage;
        this.railFireDelay = _railFireDelay;

        this.teslaDamage = _teslaDamage;

        this.nanoHealPower = _nanoHealPower;
        this.nanoDamagePower = _nanoDamagePower;
        this.nanoRange = _nanoRange;

        this.wheelTopSpeed = _wheelTopSpeed;
        this.caterpillarTrackTopSpeed = _caterpillarTrackTopSpeed;
        this.hoverbladeTopSpeed = _hoverbladeTopSpeed;
        this.hoverbladeTopSpeedHeavy = _hoverbladeTopSpeedHeavy;
        this.thrusterTopSpeed = _thrusterTopSpeed;
        this.rotorTopSpeed = _rotorTopSpeed;

        this.legCarryingMass = _legCarryingMass;
        this.legJumpHeight = _legJumpHeight;

        this.electroplateRechargeTime = _electroplateRechargeTime;

        this.radarRange = _radarRange;
        this.radarPower = _radarPower;

        this.jammerPower = _jammerPower;

        this.receiverRange = _receiverRange;

        this.respawnCooldown = _respawnCooldown;

        this.aerofoilTopSpeed = _aerofoilTopSpeed;
        this.aerofoilMaxCeiling = _aerofoilMaxCeiling;
        this.plasmaDamage = _plasmaDamage;

        this.electroplateShield = _electroplateShield;

        this.damageResistance = _damageRes;

        this.legMaxLateralSpeed = _walkerLegMaxLateralSpeed;
        this.legMaxWorkingSpeed = _walkerLegMaxWorkingSpeed;
        // The radius grows by 0.75 for each unit of working speed above 1 and is clamped to at
        // least 1. For example, a working speed of 3 gives (3 - 1) * 0.75 + 1 = 2.5. A speed of 1
        // gives exactly 1. A speed of 0.2 gives 0.4, which is raised to 1.
        this.legValidRadius = Mathf.Max(1f, (_walkerLegMaxWorkingSpeed - 1f) * 0.75f + 1f);

        this.activeHeliumDragLightweight = _activeHeliumDragLightweight;
        this.activeHeliumDragHeavyweight = _activeHeliumDragHeavyweight;
    }

	/// <summary>
	/// Copy constructor: copies every field of original, so later code can hold its own instance
	/// with identical values. A null original throws on the first field read.
	/// </summary>
	internal OverclockerLevelData(OverclockerLevelData original)
    {
        this.clockCyclesRequired = original.clockCyclesRequired;

        this.smgNearDamage = original.smgNearDamage;
        this.smgFarDamage  = original.smgFarDamage;
        this.plasmaFireRate = original.plasmaFireRate;
        this.plasmaBlastRadius = original.plasmaBlastRadius;

        this.railgunAccuracyRecovery = original.railgunAccuracyRecovery;
        this.railgunAccuracyDecayTime = original.railgunAccuracyDecayTime;
		this.railgunDamage = original.railgunDamage;
        this.railFireDelay = original.railFireDelay;

        this.teslaDamage = original.teslaDamage;

        this.nanoHealPower = original.nanoHealPower;
        this.nanoDamagePower = original.nanoDamagePower;
        this.nanoRange = original.nanoRange;

        this.wheelTopSpeed = original.wheelTopSpeed;
        this.caterpillarTrackTopSpeed = original.caterpillarTrackTopSpeed;
        this.hoverbladeTopSpeed = original.hoverbladeTopSpeed;
        this.hoverbladeTopSpeedHeavy = original.hoverbladeTopSpeedHeavy;
        this.thrusterTopSpeed = original.thrusterTopSpeed;
        this.rotorTopSpeed = original.rotorTopSpeed;

        this.legCarryingMass = original.legCarryingMass;
        this.legJumpHeight = original.legJumpHeight;

        this.electroplateRechargeTime = original.electroplateRechargeTime;

        this.radarRange = original.radarRange;
        this.radarPower = original.radarPower;

        this.jammerPower = original.jammerPower;

        this.receiverRange = original.receiverRange;

        this.respawnCooldown = original.respawnCooldown;

        this.aerofoilTopSpeed = original.aerofoilTopSpeed;
        this.aerofoilMaxCeiling = original.aerofoilMaxCeiling;
        this.plasmaDamage = original.plasmaDamage;

        this.electroplateShield = original.electroplateShield;

        this.damageResistance = original.damageResistance;

        this.legMaxLateralSpeed = original.legMaxLateralSpeed;
        this.legMaxWorkingSpeed = original.legMaxWorkingSpeed;
        // Copied instead of recomputed. Because the original's fields are readonly, this value
        // still matches its legMaxWorkingSpeed, so the result equals a recomputation.
        this.legValidRadius = original.legValidRadius;

        this.activeHeliumDragLightweight = original.activeHeliumDragLightweight;
        this.activeHeliumDragHeavyweight = original.activeHeliumDragHeavyweight;
    }
}
