/*
 * Drives a rigidbody machine with hover and prop rotors. Tick turns held input into a target
 * movement tilt, and PhysicsTick turns rotor data, input and body state into forces and torques.
 * Per-rotor settings are averaged into cached fields by UpdateCacheValues, which reruns after
 * NumberRotorsChanged or LevelUp sets the dirty flag. Each physics step clears the composite
 * force, drag and torque, lets the hover and drag steps add to them, then applies them once. Prop
 * thrust skips the composites and is applied rotor by rotor. No rotor forces are applied while an
 * alignment rectifier runs, or if the game state was not Simulation at construction.
 */
namespace Simulation
{
using System;
using UnityEngine;
using Framework.ES;
using Svelto.IoC;
using CustomClasses.Utils;

internal sealed class LocalRotorManager : RotorManager, IComponent, IAlignmentRectifierPausable, IOverclockable
{
    private      CeilingHeightManager _ceilingHeight;
    private Transform _rbT;
    /// <summary>
    /// Set in each hover step from how far the body leans; the strafe speed cap also grows by this
    /// amount.
    /// </summary>
    private float     _targetDriftSpeed;
    /// <summary>
    /// Set by LevelUp and NumberRotorsChanged. Both Tick and PhysicsTick check it, so the averages
    /// are rebuilt before the next step reads them.
    /// </summary>
    private bool      _cacheUpdateRequired;

    /// <summary>
    /// Vertical direction and position from the previous physics step; CalculateIfGrounded compares
    /// against them to see when a descent stops.
    /// </summary>
    private bool      _prevDescending;
    private Vector3   _prevPosition;

    /// <summary>
    /// Tilt that the leveling torque steers toward: the movement tilt, plus the balance tilt while
    /// airborne. Components are radians about local x and z.
    /// </summary>
    private Vector3 _targetLocalTilt = Vector3.zero;
    private Vector3 _targetLocalDrift = Vector3.zero;

    /// <summary>
    /// Cached aggregates rebuilt by UpdateAverageValues. Angle and rate fields are stored in
    /// radians. Most are plain averages over hover rotors, and _maxCarryingMass is a sum.
    /// </summary>
    private float _maxCarryingMass;
    private float _avgMaxHeightChangeSpeed;
    private float _avgHeightAcceleration;
    private float _avgStrafeAcceleration;
    private float _avgStrafeMaxSpeed;
    private float _avgTurnAcceleration;
    private float _avgTurnMaxRate;
    private float _avgTurnTangentalAcceleration;
    private float _avgTurnTangentalMaxSpeed;
    private float _avgLevelAcceleration;
    private float _avgLevelRate;
    private float _avgDriftAcceleration;
    private float _avgDriveMaxSpeed;
    private float _avgDriftMaxSpeedAngle;
    private float _avgRotorSize;
    private float _avgZeroTiltSize;
    private float _avgTilt;
    private float _avgMovementTilt;
    private float _avgBankTilt;
    private float _avgFullHoverAngle;
    private float _avgMinHoverAngle;
    private float _avgMinHoverRatio;

    /// <summary>
    /// _mass is the rigidbody mass capped at the rotors' total carrying mass; _modifiedMass scales
    /// it down as the body tilts away from upright.
    /// </summary>
    private float _mass;
    private float _modifiedMass;

    [Inject(true)]
    internal ARBlinkData blinkData { private get; set; }

    /// <summary>
    /// Starts true, so the balance tilt stays out of the target until a movement input clears it.
    /// </summary>
    private bool  _grounded = true;

    /// <summary>
    /// Average over hover and prop rotors; it scales the heights passed to the ceiling checks.
    /// </summary>
    private float _avgCeilingHeightModifier = 1f;
    /// <summary>
    /// Mean squared horizontal distance of the rotors from the centre of mass, counting each rotor
    /// as at least 1. It multiplies the steer and leveling torques like a lever arm.
    /// </summary>
    private float _avgHoverRadiusSqr = 1f;
    private float _robotHeight;
    private bool _functionalsEnabled = true;

    private Vector3 _avgForcePos;
    /// <summary>
    /// _localForceOffset is nonzero only when the rotors' average force point lies beyond the
    /// average rotor size, so the composite hover force lands off-centre.
    /// </summary>
    private Vector3 _localMovementTilt = Vector3.zero,
                    _localForceOffset,
                    _localBalanceTilt = Vector3.zero;
    private Vector3 _localCenterOfMass;
    private Vector3 _compositeForce,
                    _compositeDrag,
                    _compositeTorque;
    private Vector3 _gravity;

    /// <summary>
    /// Fixed at construction; rotor forces are applied only if the state was Simulation at that
    /// moment.
    /// </summary>
    private readonly bool _isSimulationState;

    public LocalRotorManager( GameObject machineBoard, CeilingHeightManager ceilingHeight,
                              CameraHelper cameraHelper, PlayerModifierContainer modifierContainer ) : base( machineBoard, cameraHelper, modifierContainer )
    {
        _inputWrapper  = InputWrapperUtil.GetInputWrapper(machineBoard);
        _ceilingHeight = ceilingHeight;
        // The rigidbody is looked up among the machine board's children; Tick and PhysicsTick
        // return early when none is found.
        _rb            = machineBoard.GetComponentInChildren<Rigidbody>();
        _rbT           = _rb.GetComponent<Transform>();
        InitialiseCachedValues();

        _isSimulationState = WorldSwitching.GetGameState() == GameState.Simulation;
    }

    /// <summary>
    /// While a rectifier runs, ReadInput clears all input and PhysicsTick applies no rotor forces.
    /// </summary>
    public void AlignmentRectifierStarted()
    {
        _functionalsEnabled = false;
    }

    public void AlignmentRectifierEnded()
    {
        _functionalsEnabled = true;
    }

    /// <summary>
    /// The level data is not read here; the flag only makes the next tick rebuild the cached
    /// averages.
    /// </summary>
    public void LevelUp(OverclockerLevelData levelData)
    {
        _cacheUpdateRequired = true;
    }

    public override void Tick( float deltaTime )
    {
        if (_rb == null) return;
        // With no rotors there is no tilt to set, so base Tick is skipped too.
        if (_hoverRotors.Count == 0 && _propRotors.Count == 0) return;
        base.Tick(deltaTime);

        if (_cacheUpdateRequired)
        {
            UpdateCacheValues();
        }
        SetMovementTilt();
    }
    public override void PhysicsTick( float deltaTime )
    {
        if (_rb == null) return;
        base.PhysicsTick(deltaTime);
        if (_cacheUpdateRequired)
        {
            UpdateCacheValues();
        }

        // Grounding is updated before the forces so that ApplyHoverForces decides on the balance
        // tilt using this step's motion.
        CalculateIfGrounded();

        // Cleared each step because the hover and drag steps only add to these.
        _compositeForce  = Vector3.zero;
        _compositeTorque = Vector3.zero;
        _compositeDrag   = Vector3.zero;
        if (_functionalsEnabled && _isSimulationState)
        {
            if (_hoverRotors.Count > 0)
            {
                ApplyHoverForces(deltaTime);
            }
            if (_propRotors.Count > 0)
            {
                ApplyPropForces(deltaTime);
            }
            ApplyDragForce(deltaTime);
            // The hover force acts at the centre of mass plus the cached offset rotated into world
            // space; drag and torque are applied without a lever.
            Vector3 pos = _rb.worldCenterOfMass + _rbT.rotation * _localForceOffset;
            _rb.AddForceAtPosition(_compositeForce, pos);
            _rb.AddForce(_compositeDrag);
            _rb.AddTorque(_compositeTorque);
        }
    }

    protected override void ReadInput()
    {
        if (_functionalsEnabled)
        {
            base.ReadInput();
        }
        else
        {
            // The cleared flags also reach SetMovementTilt, CalculateIfGrounded and the prop
            // checks, so the rest of the tick sees no input.
            inputRise    = false;
            inputLower   = false;
            inputRight   = false;
            inputLeft    = false;
            inputForward = false;
            inputBack    = false;
        }
    }

    private void InitialiseCachedValues()
    {
        _gravity = Physics.gravity;
    }

    private void CalculateIfGrounded()
    {
        // Holds the position, despite the name; only the change in y between steps is used.
        var vel = _rb.position;
        float deltaY = vel.y - _prevPosition.y;
        bool descending = deltaY < 0;
        // Grounded when a descent ends while lower is held, as when the body settles. Any other
        // movement input clears it, and with no input the state is kept.
        if (_prevDescending && !descending && inputLower)
        {
            _grounded = true;
        }
        else if (inputRise || inputRight || inputLeft || inputForward || inputBack)
        {
            _grounded = false;
        }
        _prevDescending = descending;
        _prevPosition   = vel;
    }

    private void SetMovementTilt()
    {
        Vector3 tilt = Vector3.zero;
        Vector3 bank = Vector3.zero;
        bool foundTilt = false;
        bool foundBank = false;
        // The second flag is also true for a single rotor, so one rotor gets both tilt and bank
        // from right and left.
        bool singleHoverRotor = _hoverRotors.Count == 1;
        bool multipleHoverRotor = _hoverRotors.Count > 0;
        if (inputForward)
        {
            tilt += Vector3.right;
            foundTilt = true;
        }
        if (inputBack)
        {
            tilt += Vector3.left;
            foundTilt = true;
        }
        if (singleHoverRotor)
        {
            if (inputRight)
            {
                tilt += Vector3.back;
                foundTilt = true;
            }
            if (inputLeft)
            {
                tilt += Vector3.forward;
                foundTilt = true;
            }
        }
        if (multipleHoverRotor)
        {
            if (inputRight)
            {
                bank += Vector3.back;
                foundBank = true;
            }
            if (inputLeft)
            {
                bank += Vector3.forward;
                foundBank = true;
            }
        }
        _localMovementTilt = Vector3.zero;
        if (foundTilt)
        {
            // Normalizing keeps diagonals at the same size. Forward plus right with one rotor
            // gives (1,0,-1), which becomes about (0.71,0,-0.71) times _avgMovementTilt.
            _localMovementTilt += tilt.normalized * _avgMovementTilt;
        }
        if (foundBank)
        {
            _localMovementTilt += bank.normalized * _avgBankTilt;
        }
    }

    private void ApplyHoverForces( float deltaTime )
    {
        if (_hoverRotors.Count <= 0) return;
        _targetLocalTilt = _localMovementTilt;
        if (!_grounded)
        {
            _targetLocalTilt += _localBalanceTilt;
        }

        var com = _rb.position;
        // World y of the body, scaled by the average ceiling modifier.
        _robotHeight = com.y * _avgCeilingHeightModifier;
        // Modified mass and rotor velocities are refreshed before the force steps that read them.
        SetModifiedMass();
        UpdateCubeValues(deltaTime);
        ApplyHoverHeightForce(deltaTime);
        ApplyHoverDriftForce(deltaTime);
        ApplyHoverStrafeForce(deltaTime);
        ApplyHoverSteerTorque(deltaTime);
        ApplyLevelingTorque(deltaTime);
    }

    private void SetModifiedMass()
    {
        // Angle away from upright. Past 90 degrees it is folded, so 120 degrees counts as 60 and
        // an inverted body is treated like a tilted one.
        float dot = Vector3.Dot(_rbT.up, Vector3.up);
        float ang = Mathf.Acos(dot);
        if (ang > Mathf.PI / 2f)
        {
            ang = Mathf.Abs(Mathf.PI - ang);
        }
        float massRatio = 1f;
        // Up to _avgFullHoverAngle the full mass is supported. Past _avgMinHoverAngle the ratio is
        // _avgMinHoverRatio. Between the two, the ratio ramps from 1 down to _avgMinHoverRatio as
        // the angle grows: with a range of 0.2 to 0.6 rad, an angle of 0.4 gives the midpoint.
        if (ang > _avgFullHoverAngle)
        {
            massRatio = _avgMinHoverRatio;
            if (ang > _avgFullHoverAngle && ang < _avgMinHoverAngle)
            {
                massRatio = Mathf.Lerp(1f, _avgMinHoverRatio, (ang - _avgFullHoverAngle) / (_avgMinHoverAngle - _avgFullHoverAngle));
            }
        }
        // The carrying limit caps the mass used by every hover force.
        _mass         = Mathf.Min(_maxCarryingMass, _rb.mass);
        _modifiedMass = massRatio * _mass;
    }

    private void UpdateCubeValues( float deltaTime )
    {
        _localCenterOfMass = _rb.centerOfMass;
        for (int i = 0; i < _hoverRotors.Count; i++)
        {
            UpdateRotorVelocity(deltaTime, _hoverRotors[i]);
        }
        for (int i = 0; i < _propRotors.Count; i++)
        {
            UpdateRotorVelocity(deltaTime, _propRotors[i]);
        }
    }

    /// <summary>
    /// Velocities are differences in position since the last call. Calling this twice in one step
    /// would therefore give zero.
    /// </summary>
    private void UpdateRotorVelocity( float deltaTime, CubeRotor rotor )
    {
        var pos      = rotor.T.position;
        var localPos = rotor.T.localPosition;
        rotor.rotorData.localVel    = (localPos - rotor.rotorData.prevLocalPos) / deltaTime;
        rotor.rotorData.prevLocalPos = localPos;
        rotor.rotorData.worldVel    = (pos - rotor.rotorData.prevWorldPos) / deltaTime;
        rotor.rotorData.prevWorldPos = pos;
    }

    private void ApplyPropForces( float deltaTime )
    {
        float dirSpecialScale  = 1f;
        var   vel              = _rb.velocity;
        // With hover rotors present, UpdateCubeValues has already refreshed the prop rotor
        // velocities this step, and a second update would difference identical positions.
        if (_hoverRotors.Count == 0)
        {
            for (int i = 0; i < _propRotors.Count; i++)
            {
                UpdateRotorVelocity(deltaTime, _propRotors[i]);
            }
        }

        for (int i = 0; i < _propRotors.Count; i++)
        {
            var rotor      = _propRotors[i];
            var rotorDirec = rotor.T.up;
            // Thrust takes priority. Braking is checked only when no input matches this rotor's
            // face.
            bool doThrust =     ShouldCubeThrust( rotor.rotorData.facingDirection, out dirSpecialScale );
            bool doBrake  = !doThrust && ShouldCubeBrake ( rotor,
                                                         rotor.rotorData.facingDirection,
                                                         rotorDirec,
                                                         out dirSpecialScale,
                                                         deltaTime );
            if (doThrust || doBrake)
            {
                var pos      = rotor.T.position;
                // Speed along the thrust direction, clamped to 0..maxVelocity, selects the curve
                // value that scales the force. Motion against the thrust counts as 0.
                var projMag  = Mathf.Clamp( Vector3.Dot( vel, rotorDirec * dirSpecialScale ), 0, rotor.maxVelocity );
                float inter   = InterpollationCurves.GetCurve( projMag, rotor.maxVelocity, InterpollationCurve.SharpInverseSquare );
                Vector3 force = rotorDirec * dirSpecialScale * rotor.forceMagnitude * inter * rotor.propDiminishingReturns.diminishingReturnsValue;
                // The ceiling check uses this rotor's own height rather than the body's.
                force = _ceilingHeight.ApplyMaxCeilingToForce( force, pos.y * _avgCeilingHeightModifier, ceilingHeightModifierValue );
                _rb.AddForceAtPosition( force, pos );
            }
        }
    }

    protected override void NumberRotorsChanged()
    {
        _cacheUpdateRequired = true;
    }

    protected override void UpdateCacheValues()
    {
        _cacheUpdateRequired = false;
        // Diminishing returns come first because the averages read their values; the force
        // position then reads the averages.
        UpdateDiminishingReturns();
        UpdateAverageValues();
        FindForcePosition();
    }

    private void UpdateAverageValues()
    {
        int rotorCount    = _hoverRotors.Count;
        int propRotors    = _propRotors.Count;
        // Starts at the hover rotor count and gains audioLevel - 1 per rotor, so it ends as the
        // sum of the audio levels.
        int audioRotors   = rotorCount;
        _localCenterOfMass = _rb.centerOfMass;
        _avgCeilingHeightModifier = 0f;
        _maxCarryingMass           = 0f;
        _avgMaxHeightChangeSpeed   = 0f;
        _avgHeightAcceleration     = 0f;
        _avgStrafeAcceleration     = 0f;
        _avgStrafeMaxSpeed         = 0f;
        _avgTurnAcceleration       = 0f;
        _avgTurnMaxRate            = 0f;
        _avgTurnTangentalAcceleration = 0f;
        _avgTurnTangentalMaxSpeed    = 0f;
        _avgLevelAcceleration      = 0f;
        _avgLevelRate              = 0f;
        _avgDriftAcceleration      = 0f;
        _avgDriveMaxSpeed          = 0f;
        _avgDriftMaxSpeedAngle     = 0f;
        _avgRotorSize              = 0f;
        _avgZeroTiltSize           = 0f;
        _avgTilt                   = 0f;
        _avgMovementTilt           = 0f;
        _avgBankTilt               = 0f;
        _avgFullHoverAngle         = 0f;
        _avgMinHoverAngle          = 0f;
        _avgMinHoverRatio          = 0f;
        _avgHoverRadiusSqr         = 0f;
        _avgForcePos               = Vector3.zero;
        for (int i = 0; i < rotorCount; i++)
        {
            var rotor = _hoverRotors[i];
            var pos   = rotor.T.localPosition;
            float audioMod = rotor.audioLevel;
            audioRotors += rotor.audioLevel - 1;

            _avgCeilingHeightModifier += rotor.ceilingHeightModifier;
            _maxCarryingMass           += rotor.maxCarryingMass * rotor.hoverDiminishingReturns.diminishingReturnsValue;
            _avgMaxHeightChangeSpeed   += rotor.heightMaxChangeSpeed   * speedModifierValue;
            _avgHeightAcceleration     += rotor.heightAcceleration;
            // Strafe and turn accelerations are weighted by audio level and later divided by that
            // sum. Levels 2 and 1 with accelerations 4 and 1 give (8 + 1) / 3 = 3.
            _avgStrafeAcceleration     += rotor.strafeAcceleration * audioMod;
            _avgStrafeMaxSpeed         += rotor.strafeMaxSpeed     * speedModifierValue;
            _avgTurnAcceleration       += rotor.turnAcceleration   * audioMod;
            _avgTurnMaxRate            += rotor.turnMaxRate;
            _avgTurnTangentalAcceleration += rotor.turnTangentalAcceleration;
            _avgTurnTangentalMaxSpeed    += rotor.turnTangentalMaxSpeed * speedModifierValue;
            _avgLevelAcceleration      += rotor.levelAcceleration;
            _avgLevelRate              += rotor.levelMaxRate;
            _avgDriftAcceleration      += rotor.driftAcceleration;
            _avgDriveMaxSpeed          += rotor.driveMaxSpeed    * speedModifierValue;
            _avgDriftMaxSpeedAngle     += rotor.driftMaxSpeedAngle;
            _avgRotorSize              += rotor.rotorRadius * rotor.rotorRadiusExpansion.diminishingReturnsValue;
            _avgZeroTiltSize           += rotor.zeroTiltRadius * rotor.rotorRadiusExpansion.diminishingReturnsValue;
            _avgTilt                   += rotor.tiltDegrees;
            _avgMovementTilt           += rotor.movementTilt;
            _avgBankTilt               += rotor.bankTilt;
            _avgFullHoverAngle         += rotor.fullHoverAngle;
            _avgMinHoverAngle          += rotor.minHoverAngle;
            _avgMinHoverRatio          += rotor.minHoverRatio;

            Vector3 radialLength = pos - _localCenterOfMass;
            radialLength.y            =  0f;
            // Each rotor counts as at least 1 unit squared, so rotors close to the centre still
            // give the torques a lever.
            _avgHoverRadiusSqr        += Mathf.Max( radialLength.sqrMagnitude, 1f );
            // Horizontal offsets divided by forcePointScale. After averaging, the centre of mass
            // is added back to form a local point.
            _avgForcePos              += radialLength / rotor.forcePointScale;
        }
        for (int i = 0; i < propRotors; i++)
        {
            var rotor = _propRotors[i];
            _avgCeilingHeightModifier += rotor.ceilingHeightModifier;
        }
        // Only hover rotors feed these averages; with none they stay at zero.
        if (rotorCount > 0)
        {
            float avgFactor = 1.0f / rotorCount;
            float audioFactor = 1.0f / audioRotors;
            _avgMaxHeightChangeSpeed      *= avgFactor;
            _avgHeightAcceleration        *= avgFactor;
            _avgStrafeAcceleration        *= audioFactor;
            _avgStrafeMaxSpeed            *= avgFactor;
            _avgTurnAcceleration          *= audioFactor * Mathf.Deg2Rad;
            _avgTurnMaxRate               *= avgFactor * Mathf.Deg2Rad;
            _avgTurnTangentalAcceleration *= avgFactor;
            _avgTurnTangentalMaxSpeed     *= avgFactor;
            _avgLevelAcceleration         *= avgFactor * Mathf.Deg2Rad;
            _avgLevelRate                 *= avgFactor * Mathf.Deg2Rad;
            _avgDriftAcceleration         *= avgFactor;
            _avgDriveMaxSpeed             *= avgFactor;
            _avgDriftMaxSpeedAngle        *= avgFactor * Mathf.Deg2Rad;
            _avgRotorSize                 *= avgFactor;
            _avgZeroTiltSize              *= avgFactor;
            _avgTilt                      *= avgFactor * Mathf.Deg2Rad;
            _avgMovementTilt              *= avgFactor * Mathf.Deg2Rad;
            _avgBankTilt                  *= avgFactor * Mathf.Deg2Rad;
            _avgFullHoverAngle            *= avgFactor * Mathf.Deg2Rad;
            _avgMinHoverAngle             *= avgFactor * Mathf.Deg2Rad;
            _avgMinHoverRatio             *= avgFactor;
            _avgHoverRadiusSqr            *= avgFactor;
            _avgForcePos                  *= avgFactor;
            _avgForcePos                  += _localCenterOfMass;
        }
        // The ceiling modifier is the only average taken over both rotor kinds.
        if (rotorCount + propRotors > 0)
        {
            float avgFactor = 1.0f / (rotorCount + propRotors);
            _avgCeilingHeightModifier      *= avgFactor;
        }
    }

    private void UpdateDiminishingReturns()
    {
        {
            int rotorCount = _hoverRotors.Count;
            // Each rotor's scale is computed from the count of its own kind only.
            for (int i = 0; i < rotorCount; i++)
            {
                var rotor = _hoverRotors[i];
                rotor.hoverDiminishingReturns.CalculateDiminishingReturnsScale(rotorCount);
                rotor.rotorRadiusExpansion.CalculateDiminishingReturnsScale(rotorCount);
            }
        }
        {
            int propRotors = _propRotors.Count;
            for (int i = 0; i < propRotors; i++)
            {
                var rotor = _propRotors[i];
                rotor.propDiminishingReturns.CalculateDiminishingReturnsScale(propRotors);
            }
        }
    }

    private void FindForcePosition()
    {
        _localForceOffset  = Vector3.zero;
        _localBalanceTilt  = Vector3.zero;
        _targetLocalDrift  = Vector3.zero;
        var localForcePos    = _avgForcePos;
        var cubeCenterOfMass = _rb.centerOfMass;
        // Heights are dropped, so only the horizontal offset between the force point and the
        // centre of mass counts.
        localForcePos.y    = 0f;
        cubeCenterOfMass.y = 0f;
        int hoverRotors = _hoverRotors.Count;

        // With no hover rotors the offset, balance tilt and drift all stay zero.
        if (hoverRotors <= 0) return;

        Vector3 offset    = localForcePos - cubeCenterOfMass;
        float   tiltOrNot = offset.magnitude;
        // Three bands by offset size. Beyond the average rotor size the force is shifted. Inside
        // the zero-tilt size nothing changes. Between the two, the body is tilted to balance.
        if (tiltOrNot > _avgRotorSize)
        {
            _localForceOffset = offset;
            return;
        }

        if (!(tiltOrNot > _avgZeroTiltSize)) return;

        // With rotor size 2 and an offset of 1 the ratio is 0.5, so the drift is half the drive
        // speed, pointing away from the offset.
        float          offsetRatio    = Mathf.Clamp01(tiltOrNot / _avgRotorSize);
        Quaternion     balance        = Quaternion.FromToRotation(offset, Vector3.up);
        // Scales the balance angles by the average tilt as a fraction of 90 degrees.
        float          tiltRatio      = _avgTilt / (Mathf.PI / 2f);
        Vector3 angleAxisBalance = balance.eulerAngles;
        // Euler angles come back in 0..360. Wrapping values above 180 turns 350 into -10, so small
        // tilts keep their sign.
        for (int i = 0; i < 3; i++)
        {
            if (angleAxisBalance[i] > 180f)
            {
                angleAxisBalance[i] = angleAxisBalance[i] - 360f;
            }
        }
        _localBalanceTilt = angleAxisBalance * Mathf.Deg2Rad * tiltRatio;
        _targetLocalDrift = -(offset).normalized * _avgDriveMaxSpeed * offsetRatio;
    }

    private void ApplyHoverHeightForce( float deltaTime )
    {
        Vector3 move = Vector3.zero;
        float   desiredY;
        float   decayFactor = 0f;
        // While rising or lowering, decayFactor 1 keeps the current vertical speed and adds the
        // max change speed. With no input the target speed is 0, which holds the height.
        if (inputRise)
        {
            desiredY    = 1f;
            decayFactor = 1f;
        }
        else if (inputLower)
        {
            desiredY    = -1f;
            decayFactor = 1f;
        }
        else
        {
            desiredY    = 0f;
            decayFactor = 0f;
        }
        var vel  = _rb.velocity;
        float velY = vel.y;

        float robotHeight     = _robotHeight * _avgCeilingHeightModifier;
        // The upward cap passes through the ceiling check, so it can shrink with height.
        float maxSpeed        = _ceilingHeight.ApplyMaxCeilingToForce( _avgMaxHeightChangeSpeed, robotHeight, ceilingHeightModifierValue );
        float bobMod = _ceilingHeight.GetBobModification(robotHeight);
        float velModification = decayFactor * velY + desiredY * _avgMaxHeightChangeSpeed;
        // Only the upward side is capped, and the bob modification is added after the cap.
        if (velModification > maxSpeed)
        {
            velModification = maxSpeed;
        }
        velModification += bobMod;
        float velDelta          = velModification - velY;
        // Clamped to the average height acceleration with the sign kept. velY 2, a target of 7 and
        // an acceleration of 3 give 3.
        float avgAccel          = Mathf.Min( _avgHeightAcceleration, Mathf.Abs( velDelta ) ) * Mathf.Sign( velDelta );
        Vector3 upAccel         = Vector3.up * avgAccel;
        Debug.DrawRay(_rb.worldCenterOfMass, upAccel, Color.magenta);

        // Subtracting gravity adds the support force, so with zero change requested the hover
        // still holds up the modified mass.
        upAccel -= _gravity;
        var upForce = upAccel * _modifiedMass;
        _compositeForce += upForce;
    }

    private void ApplyHoverDriftForce( float deltaTime )
    {
        var up     = _rbT.up;
        var rot    = _rbT.rotation;
        // The lean sets a drift speed along the horizontal direction the body leans toward. At
        // half of _avgDriftMaxSpeedAngle it is half of _avgDriveMaxSpeed, and it is capped at the
        // full speed.
        float   upAngle = Vector3.Angle( Vector3.up, up ) * Mathf.Deg2Rad;
        var dir    = up;
        dir.y = 0f;
        dir   = Quaternion.Inverse( rot ) * dir;
        dir.y = 0f;
        _targetDriftSpeed = _avgDriveMaxSpeed * Mathf.Clamp01( upAngle / _avgDriftMaxSpeedAngle );
        _targetLocalDrift = dir.normalized * _targetDriftSpeed;

        Vector3 driftAccel         = Vector3.zero;
        Vector3 localVel           = Quaternion.Inverse( rot ) * _rb.velocity;
        Vector3 velocityDifference = _targetLocalDrift - localVel;
        // Only local x and z are used. Acceleration is added only where the gap to the target
        // points the same way as the target, so this force speeds drift up but never brakes it.
        for (int i = 0; i < 3; i += 2)
        {
            float desiredDrift = _targetLocalDrift[i];
            float velDif       = velocityDifference[i];
            if (Mathf.Abs( desiredDrift ) > STOPPED && Mathf.Abs( velDif ) > 0f && Mathf.Sign( velDif ) == Mathf.Sign( desiredDrift ))
            {
                driftAccel[i] = Mathf.Min( desiredDrift, velDif );
            }
        }
        if (driftAccel.sqrMagnitude > _avgDriftAcceleration * _avgDriftAcceleration)
        {
            driftAccel = driftAccel.normalized * _avgDriftAcceleration;
        }
        // Uses the unmodified mass. y is zeroed after rotation, so drift never lifts.
        var localDriftForce = rot * driftAccel * _mass;
        localDriftForce.y  = 0f;
        _compositeForce  += localDriftForce;
    }

    private void ApplyHoverStrafeForce( float deltaTime )
    {
        float simMod = _modifiedMass;
        var face   = _rbT.forward;
        face.y = 0f;
        // Rotates world vectors into a frame where the body's horizontal facing is forward.
        var rot  = Quaternion.FromToRotation( face, Vector3.forward );
        var vel  = rot * _rb.velocity;
        vel.y  = 0f;
        Vector3 accel = Vector3.zero;
        if (inputForward)
        {
            accel += Vector3.forward * _avgStrafeAcceleration;
        }
        if (inputBack)
        {
            accel += Vector3.back * _avgStrafeAcceleration;
        }
        // Right and left strafe only with one hover rotor; with more, ApplyHoverSteerTorque turns
        // the body instead.
        if (_hoverRotors.Count == 1)
        {
            if (inputRight)
            {
                accel += Vector3.right * _avgStrafeAcceleration;
            }
            if (inputLeft)
            {
                accel += Vector3.left * _avgStrafeAcceleration;
            }
        }
        // No input but moving: accelerate against the velocity. Per axis, motion that matches the
        // drift target but is slower than it is not damped. Otherwise damping is scaled by |target
        // - vel| / |target|.
        if (accel.sqrMagnitude < STOPPED && vel.sqrMagnitude > STOPPED)
        {
            Vector3 decayDirection = vel.normalized;
            Vector3 mantain        = _targetLocalDrift - vel;
            for (int i = 0; i < 3; i += 2)
            {
                if (Mathf.Sign( _targetLocalDrift[i] ) == Mathf.Sign( vel[i] ))
                {
                    if (Mathf.Abs( _targetLocalDrift[i] ) > vel[i] * Mathf.Sign( _targetLocalDrift[i] ))
                    {
                        decayDirection[i] = 0f;
                    }
                    else if (mantain[i] > 0f - Mathf.Abs( _targetLocalDrift[i] ))
                    {
                        decayDirection[i] *= Mathf.Abs( mantain[i] ) / Mathf.Abs( _targetLocalDrift[i] );
                    }
                }
            }
            accel   = -decayDirection * _avgStrafeAcceleration;
            // Damping uses the capped full mass, while input uses the tilt-modified mass.
            simMod = _mass;
        }
        var            desiredVel   = vel + accel;
        // The cap grows by the current drift speed. vel 8, accel 3 and a cap of 10 cut accel to 2,
        // so the result lands on the cap.
        float            maxSpeed     = _avgStrafeMaxSpeed + _targetDriftSpeed;
        if (desiredVel.sqrMagnitude > maxSpeed * maxSpeed)
        {
            accel = desiredVel.normalized * maxSpeed - vel;
        }
        var reverseRot    = Quaternion.Inverse( rot ) * accel;
        var actualForce = _ceilingHeight.ApplyMaxCeilingToForce( reverseRot * simMod, _robotHeight, ceilingHeightModifierValue );
        _compositeForce += actualForce;
    }

    private void ApplyHoverSteerTorque( float deltaTime )
    {
        // Needs at least two hover rotors; a single rotor strafes instead.
        if (_hoverRotors.Count <= 1) return;
        var up        = _rbT.up;
        float acceleration = _modifiedMass;
        // Yaw rate about the body's own up axis.
        float turnVel      = Vector3.Dot( _rb.angularVelocity, up );
        float turnAccel    = 0f;
        if (inputRight)
        {
            turnAccel += _avgTurnAcceleration;
        }
        if (inputLeft)
        {
            turnAccel -= _avgTurnAcceleration;
        }
        // If one step would exceed the max rate, the acceleration becomes the change that brings
        // the rate to the cap in the current turn direction.
        if (Mathf.Abs( turnVel + turnAccel * deltaTime ) > _avgTurnMaxRate)
        {
            turnAccel = _avgTurnMaxRate * Mathf.Sign( turnVel ) - turnVel;
        }
        // With no input, the spin is braked by at most _avgTurnAcceleration, using the full mass.
        if (turnAccel == 0f && Mathf.Abs( turnVel ) > STOPPED)
        {
            turnAccel    = -Mathf.Min( _avgTurnAcceleration, Mathf.Abs( turnVel ) ) * Mathf.Sign( turnVel );
            acceleration = _mass;
        }
        var localTorque = up * turnAccel;
        // Scaled by the radius-squared lever and the mass, then passed through the ceiling check
        // at the body's height.
        var torque      = _ceilingHeight.ApplyMaxCeilingToForce( localTorque * _avgHoverRadiusSqr * acceleration, _robotHeight, ceilingHeightModifierValue );
        _compositeTorque += torque;
    }

    private void ApplyHoverSteerForce( float deltaTime )
    {
        if (_hoverRotors.Count <= 1) return;
        float yPos     = _localCenterOfMass.y;
        var   rot    = _rbT.rotation;
        int     hoverRotors = _hoverRotors.Count;
        for (int i = 0; i < hoverRotors; i++)
        {
            var rotor    = _hoverRotors[i];
            var rotorPos = rotor.T.localPosition;
            var rotorRad = rotorPos - _localCenterOfMass;
            rotorRad.y    = 0f;
            var rotorDirec = Vector3.Cross( _rbT.up, rotorRad ).normalized;
            Vector3 shift = Vector3.zero;
            if (inputRight)
            {
                shift += rotorDirec;
            }
            if (inputLeft)
            {
                shift += -rotorDirec;
            }
            if (shift.sqrMagnitude < STOPPED)
            {
                float rotorSpd = Vector3.Dot( _rbT.rotation * rotorDirec, rotor.rotorData.worldVel );
                if (Mathf.Abs( rotorSpd ) > SLOW)
                {
                    shift += rotorDirec * Mathf.Min( Mathf.Abs( rotorSpd ), 1f ) * -Mathf.Sign( rotorSpd );
                    if (Mathf.Abs( rotorSpd ) < 1f)
                    {
                        shift *= Mathf.Abs( rotorSpd ) * deltaTime;
                    }
                }
            }
            float curTangent         = Vector3.Dot( shift, rotor.rotorData.localVel );
            float maxTangentalRemain = _avgTurnTangentalMaxSpeed - curTangent;
            float tanGentalSign      = Mathf.Sign( maxTangentalRemain );
            var localTurn          = shift * tanGentalSign *
                                      Mathf.Min( _avgTurnTangentalAcceleration, Mathf.Abs( maxTangentalRemain / deltaTime ) );
            if (inputForward && localTurn.z < 0f)
            {
                localTurn.z = 0f;
            }
            if (inputBack && localTurn.z > 0f)
            {
                localTurn.z = 0f;
            }
            var trueTurn             = rot * localTurn;
            var ceilingCheckedTorque = _ceilingHeight.ApplyMaxCeilingToForce( trueTurn * _modifiedMass, _robotHeight, ceilingHeightModifierValue );
            rotorPos.y = yPos;
            if (rotorRad.sqrMagnitude < 0.36f)
            {
                rotorPos = _localCenterOfMass + rotorRad.normalized * MINIMUM_STEER_FORCE_DIST;
            }
            var finalPos = _rbT.position + rot * rotorPos;
            _rb.AddForceAtPosition( ceilingCheckedTorque, finalPos );
        }
    }

    private void ApplyLevelingTorque( float deltaTime )
    {
        var   rot    = _rbT.rotation;
        var   accel  = Vector3.zero;
        // Local euler x and z are wrapped to -180..180 and converted to radians; yaw is dropped.
        var   angle  = _rbT.localRotation.eulerAngles;
        angle.y = 0f;
        if (angle.x > 180f) angle.x -= 360f;
        if (angle.z > 180f) angle.z -= 360f;
        angle *= Mathf.Deg2Rad;

        // Angular velocity in the body frame, with yaw removed.
        var   vel    = Quaternion.Inverse( rot ) * _rb.angularVelocity;
        vel.y = 0f;
        var                 dif    = _targetLocalTilt - angle;
        // Time needed to stop the current spin at the level acceleration. dec scales each rate by
        // (snapIn + 1) / 2 as an estimate of the angle covered while stopping.
        float               snapIn = vel.magnitude / _avgLevelAcceleration;
        var                 dec    = vel;
        for (int i = 0; i < 3; i += 2)
        {
            dec[i] *= (snapIn + 1f) * 0.5f;
            float abVel = Mathf.Abs( vel[i] );
            float abDif = Mathf.Abs( dif[i] );
            if (abDif > STOPPED || abVel > STOPPED)
            {
                // Brake with -vel when spinning faster than the level rate, or when the estimate
                // overshoots the gap. vel 0.4 with acceleration 2 gives snapIn 0.2 and dec 0.24,
                // so a gap of 0.1 brakes. Otherwise accelerate toward the target, at most enough
                // to close the gap in one step.
                if (abVel > _avgLevelRate)
                {
                    accel[i] = -vel[i];
                }
                else if (Mathf.Abs( dec[i] ) > abDif)
                {
                    accel[i] = -vel[i];
                }
                else
                {
                    accel[i] = Mathf.Min( _avgLevelAcceleration, abDif / deltaTime ) * Mathf.Sign( dif[i] );
                }
            }
        }
        float d = _avgLevelAcceleration;
        // The combined x and z acceleration is capped as one vector, so the direction is kept when
        // both axes demand full acceleration.
        if (accel.sqrMagnitude > d * d)
        {
            accel = accel.normalized * d;
        }
        var localPitchRotorTorque = rot * accel;
        var actualTorque        = _ceilingHeight.ApplyMaxCeilingToForce( localPitchRotorTorque * _avgHoverRadiusSqr * _modifiedMass, _robotHeight, ceilingHeightModifierValue );
        _compositeTorque += actualTorque;
    }

    private void ApplyDragForce( float deltaTime )
    {
        float speed = _rb.velocity.magnitude;
        if (blinkData != null)
        {
            // After a blink, the speed used for drag is scaled by (t/2)^2 - SLOW, clamped to 0..1.
            // Drag is therefore off just after use and comes back gradually; at t = 2 the factor
            // is 1 - SLOW.
            float blinkTime = blinkData.GetTimeSinceLastUse() / 2f;
            blinkTime = Mathf.Clamp01( blinkTime * blinkTime - SLOW );
            speed *= blinkTime;
        }
        // Every rotor pushes against the velocity direction; the blink scaling changes only the
        // size of the drag.
        var direction = _rb.velocity.normalized;
        for (int i = 0; i < _hoverRotors.Count; i++)
        {
            ApplyDragToRotor( _hoverRotors[i], speed, direction );
        }
        for (int i = 0; i < _propRotors.Count; i++)
        {
            ApplyDragToRotor( _propRotors[i], speed, direction );
        }
    }

    private void ApplyDragToRotor( CubeRotor rotor, float speed, Vector3 direction )
    {
        // No drag below the scaled start speed. Within the curve span the curve is sampled at the
        // fraction covered. Past the span the force grows linearly: span 10, slope 0.5 and an
        // excess of 30 give (1 + 2 * 0.5) = 2 times dragCurveForce.
        float dragStartSpeed = rotor.dragStartSpeed * speedModifierValue;
        if (speed > dragStartSpeed)
        {
            float deltaSpeed = speed - dragStartSpeed;
            float force;
            if (deltaSpeed > rotor.dragCurveSpan)
            {
                float  spanMod     = deltaSpeed - rotor.dragCurveSpan;
                float spanFactor = spanMod / rotor.dragCurveSpan;
                force = (1 + spanFactor * rotor.dragCurveSlope) * rotor.dragCurveForce;
            }
            else
            {
                float  factor = deltaSpeed / rotor.dragCurveSpan;
                force = rotor.dragCurve.Evaluate(factor) * rotor.dragCurveForce;
            }
            _compositeDrag += -direction * force;
        }
    }

    /// <summary>
    /// Matches the face to the input pushing that way. The same-direction input gives +1 and the
    /// opposite one gives -1; with both held, +1 wins. Without either input it returns false and
    /// direc is 1.
    /// </summary>
    private bool ShouldCubeThrust( CubeFace facing, out float direc )
    {
        bool raw = false;
        bool neg = false;
        switch (facing)
        {
            case CubeFace.Up:
                raw = inputRise;
                neg = inputLower;
                break;
            case CubeFace.Down:
                raw = inputLower;
                neg = inputRise;
                break;
            case CubeFace.Front:
                raw = inputForward;
                neg = inputBack;
                break;
            case CubeFace.Back:
                raw = inputBack;
                neg = inputForward;
                break;
            case CubeFace.Right:
                raw = inputRight;
                neg = inputLeft;
                break;
            case CubeFace.Left:
                raw = inputLeft;
                neg = inputRight;
                break;
        }
        if (raw)
        {
            direc = 1f;
            return true;
        }
        if (neg)
        {
            direc = -1f;
            return true;
        }
        direc = 1f;
        return false;
    }

    /// <summary>
    /// First brakes against the rotor's own motion along its axis. If that is still, it brakes with
    /// the sign opposing the body's local yaw spin. If neither moves past STOPPED, no force is
    /// applied.
    /// </summary>
    private bool ShouldCubeBrake( CubeRotor rotor,
                                 CubeFace facing,
                                 Vector3 rotorDirec,
                                 out float direcScale,
                                 float deltaTime )
    {
        float posVel = Vector3.Dot( rotor.rotorData.worldVel, rotorDirec );
        if (Mathf.Abs( posVel ) > STOPPED)
        {
            direcScale = -Mathf.Sign( posVel );
            return true;
        }
        var rot     = _rbT.rotation;
        var angVel = Quaternion.Inverse( rot ) * _rb.angularVelocity;
        if (Mathf.Abs( angVel.y ) > STOPPED)
        {
            direcScale = -Mathf.Sign( angVel.y );
            return true;
        }
        direcScale = 1f;
        return false;
    }
}
}
