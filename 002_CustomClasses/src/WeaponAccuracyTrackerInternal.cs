using DesignByContract;
using UnityEngine;
using Framework.Tick;

/// <summary>
///  This is a non MonoBehaviour class that receives information of a weapon and keeps track of its
///  accuracy. The reason that this is not a MonoBehaviour is to decouple it from the Update rate
///  of the regular Update() and ensure that the Tick is done before all updates.
/// </summary>
sealed class WeaponAccuracyTrackerInternal : ITickable
{
    WeaponAccuracyTracker _weaponAccuracyTracker;

    internal const float MODIFIER_MIN_VALUE_EPSILON = 0.001f;
    internal const float ACCURACY_NORECOVERY_TIME = 0.3f;
    internal const float ACCURACY_DECAY_TIME = 0.1f;

    // Modifiers that increase the accuracy decay of this tracker 
    internal float inaccuracyDecayTimeOcModifier = 1.0f;

    private float _totalAccuracyModifier = 1.0f;
    private float _accuracyDecayModifier = 1.0f;
    private float _repeatFiringMultiplier;
    private float _movementAccuracyMultiplier;
    

    private bool _startedFiring = false;
    private float _startFireTime;

    InternalBaseWeapon _weapon;
    WeaponAccuracy _accuracy;

    public bool hitLastFrame
    {
        get
        {
            return _weapon.hitLastFrame;
        }
    }

    public InstantiatedCube lastFrameHitCube
    {
        get
        {
            return _weapon.lastFrameHitCube;
        }
    }

    public bool healedLastFrame
    {
        get
        {
            return _weapon.healedLastFrame;
        }
    }

    float _previousTotalAccuracy = 0;
    bool _started = false;


    public float accuracyValueForCrosshair
    {
        get
        {
            // Crosshair value is the two multipliers averaged by each source's share of the
            // degrees, then scaled by the modifier. For example, movement 2°, repeat 6°, repeat
            // multiplier 0.5 and movement multiplier 1.0 give 0.5*0.75 + 1.0*0.25 = 0.625.
            float totalModifiedInaccuracy = _accuracy.MovementInAccuracyDegrees + _accuracy.RepeatFireInAccuracyTotalDegrees;
            if (totalModifiedInaccuracy <= 0)
            {
                return 0;
            }

            float modifier = 0;
            modifier += _repeatFiringMultiplier * (_accuracy.RepeatFireInAccuracyTotalDegrees / totalModifiedInaccuracy);
            modifier += _movementAccuracyMultiplier * (_accuracy.MovementInAccuracyDegrees / totalModifiedInaccuracy);

            return modifier * _totalAccuracyModifier;
        }
    }
	
    public WeaponAccuracyTrackerInternal(WeaponAccuracyTracker weaponAccuracyTracker)
    {
        _weaponAccuracyTracker = weaponAccuracyTracker;
    }

    ~WeaponAccuracyTrackerInternal()
    {
    }


    public void Initialize(int ownerPlayerId, PlayerModifierContainer modifierContainer)
    {
        Check.Require(modifierContainer != null, "modifierContainer is null");

        modifierContainer.AddListener(ownerPlayerId, ModifierDatabase.Modifiers.INNACURACY_MOD, OnInnacModifierChanged, true);
        modifierContainer.AddListener(ownerPlayerId, ModifierDatabase.Modifiers.INNACURACY_DECAY_MOD, OnInnacDecayModifierChanged, true);
    }

    void OnInnacModifierChanged(int modifierId, float value)
    {
        // Floored at 0.001 so a zero modifier can never collapse the spread to nothing.
        _totalAccuracyModifier = Mathf.Max(MODIFIER_MIN_VALUE_EPSILON, value);
    }

    void OnInnacDecayModifierChanged(int modifierId, float value)
    {
        // Floored at 0.001 because it scales the post-shot window, which would shrink to zero
        // otherwise.
        _accuracyDecayModifier = Mathf.Max(MODIFIER_MIN_VALUE_EPSILON, value);
    }
	
    public bool IsDestroyed ()
    {
        // A null tracker reports not destroyed; only an inactive GameObject counts as destroyed.
        return _weaponAccuracyTracker != null && !_weaponAccuracyTracker.gameObject.activeSelf;
    }

    public void Start()
    {
        _weapon = _weaponAccuracyTracker.GetComponent<BaseWeapon>().weapon;
        // Tick does nothing until Start has found a weapon.
        _started = _weapon != null;
        if (_started)
        {
            _accuracy = _weapon.accuracy; 
        }
        else
        {
            Utility.Console.LogError("WeaponAccuracyTracker starting with no weapon.");
        }
    }

    /// <summary>
    /// Updates the accuracy of the tracked weapon.
    /// </summary>
    /// <param name="dT">The elapsed time since the last tick.</param>
    public void Tick(float dT)
    {
        if (!_started)
        {
            return;
        }

        UpdateAimInnacuracy(dT);
        UpdateMovementInaccuracy(dT);

        // Calculate the current total accuracy based on movement, aim, specials and modifiers.
        float totalAccuracy = _accuracy.BaseInAccuracyDegrees;
        totalAccuracy += _movementAccuracyMultiplier * _accuracy.MovementInAccuracyDegrees;
        totalAccuracy += _repeatFiringMultiplier * _accuracy.RepeatFireInAccuracyTotalDegrees;
        totalAccuracy *= _totalAccuracyModifier;

        // Update the total accuracy only when the value changes.
        if (_previousTotalAccuracy != totalAccuracy)
        {
            _weapon.totalAccuracy = totalAccuracy;
            _previousTotalAccuracy = totalAccuracy;
        }
    }

    void UpdateAimInnacuracy(float dT)
    {
        if (_weapon.weaponManager == null)
        {
            return;
        }

        // For example, 0.1 * 1.0 * 2.0 gives a 0.2 s window after the last shot that still counts
        // as firing.
        float accuracyDecayTime = ACCURACY_DECAY_TIME * inaccuracyDecayTimeOcModifier * _accuracyDecayModifier;

        if (_weapon.weaponManager.pressedFire || TimeC.time - _weapon.lastFireTime < accuracyDecayTime)
        {
            if (_repeatFiringMultiplier < 1.0f && _accuracy.RepeatFireInAccuracyDecayTime > 0)
            {
                // The ramp takes RepeatFireInAccuracyDecayTime seconds from 0 to 1. For example,
                // dT 0.02 over 0.5 s adds 0.04 per tick.
                _repeatFiringMultiplier = Mathf.Clamp01(_repeatFiringMultiplier + dT / _accuracy.RepeatFireInAccuracyDecayTime);
            }
        }
        // If still not firing and the no-recovery time has passed, then increase the precision.
        else if ((TimeC.time - _startFireTime) > ACCURACY_NORECOVERY_TIME && _repeatFiringMultiplier > 0 && _accuracy.RepeatFireInAccuracyRecoveryTime > 0)
        {
            _repeatFiringMultiplier = Mathf.Clamp01(_repeatFiringMultiplier - dT / _accuracy.RepeatFireInAccuracyRecoveryTime);
        }

        if (_weapon.weaponManager.justFired && _accuracy.RepeatFireInAccuracyTotalDegrees > 0)
        {
            // Inmediate accuracy loss.
            _repeatFiringMultiplier = Mathf.Clamp01(_repeatFiringMultiplier + (_accuracy.FireInstantAccuracyDecayDegrees / _accuracy.RepeatFireInAccuracyTotalDegrees));
        }
		
		// This runs after the recovery check, so the tick that releases fire still sees the old
		// start time.
		if ( _weapon.weaponManager.pressedFire ) {
			if ( !_startedFiring ) {
				_startFireTime = TimeC.time;
            	_startedFiring = true;
			}
		} else {
			_startedFiring = false;
		}
    }

    void UpdateMovementInaccuracy(float dT)
    {
        // Adjust Accuracy based on Player Movement
        float velocitySqrMag = _weapon.velocity.sqrMagnitude;

        // Clamp the speed to a minimum value
        if (velocitySqrMag < ACCURACY_NORECOVERY_TIME)
        {
            velocitySqrMag = ACCURACY_NORECOVERY_TIME;
        }

        float delta = 0;
        bool inaccuracyChanged = false;

        // Decay faster if past Max Speed threshold for extra penalty
        if (velocitySqrMag > _accuracy.MovementMaxThresholdSpeed * _accuracy.MovementMaxThresholdSpeed)
        {
            if (_accuracy.MovementInAccuracyDecayTime > 0)
            {
                // Above max speed the multiplier grows at the full decay rate with no cap short of
                // 1.
                delta = Mathf.Max(delta, dT / _accuracy.MovementInAccuracyDecayTime);
                inaccuracyChanged = true;
            }
            else
            {
                delta = 0;
                inaccuracyChanged = false;
            }
        }
        else if (velocitySqrMag > _accuracy.MovementMinThresholdSpeed * _accuracy.MovementMinThresholdSpeed && _accuracy.MovementInAccuracyDecayTime > 0)
        {
            float velocityMagnitude = Mathf.Sqrt(velocitySqrMag);

            // Accuracy Decay based on Speed between the threshold values
            float thresholdDelta = velocityMagnitude - _accuracy.MovementMinThresholdSpeed;
            float decaySpeed = _accuracy.MovementMaxThresholdSpeed - _accuracy.MovementMinThresholdSpeed;

            // Between thresholds the multiplier only grows toward a speed-proportional target. For
            // example, min 2, max 6 and speed 4 give a target of 0.5. Once the target is reached,
            // the multiplier stops growing and recovery can start.
            float accuracyToDecay = thresholdDelta / decaySpeed;
            if (_movementAccuracyMultiplier < accuracyToDecay)
            {
                delta = Mathf.Max(delta, dT / _accuracy.MovementInAccuracyDecayTime);
                inaccuracyChanged = true;
            }
            else
            {
                delta = 0;
                inaccuracyChanged = false;
            }
        }

        // Add quick motion inaccuracy debuff instead (If not, basic rotation debuff) - if applicable
        if (_weapon.changingAimQuickly)
        {
            if (_accuracy.QuickRotationInAccuracyDecayTime > 0)
            {
                // Max keeps the fastest of the movement and rotation rates rather than adding
                // them.
                delta = Mathf.Max(delta, dT / _accuracy.QuickRotationInAccuracyDecayTime);
                inaccuracyChanged = true;
            }
        }
        else if (_weapon.sqrRotationVelocity > _accuracy.GunRotationThresholdSlow * _accuracy.GunRotationThresholdSlow && _accuracy.SlowRotationInAccuracyDecayTime > 0)
        {
            delta = Mathf.Max(delta, dT / _accuracy.SlowRotationInAccuracyDecayTime);
            inaccuracyChanged = true;
        }

        // Apply movement penalty to inaccuracy or gain accuracy back
        if (inaccuracyChanged)
        {   
            _movementAccuracyMultiplier = Mathf.Clamp01(_movementAccuracyMultiplier + delta);
        }
        else if (_accuracy.MovementInAccuracyRecoveryTime > 0)
        {
            // Recovery applies only on ticks where no movement or rotation penalty was raised.
            _movementAccuracyMultiplier = Mathf.Clamp01(_movementAccuracyMultiplier - (dT / _accuracy.MovementInAccuracyRecoveryTime));
        }
        else
        {
            // With no recovery time set, the penalty clears at once.
            _movementAccuracyMultiplier = 0;
        }
    }
}
