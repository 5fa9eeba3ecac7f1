/*
 * Drives a wheeled machine's rigidbody from player input, with each frame split between a
 * per-frame Tick and a physics PhysicsTick. Tick smooths the forward input, tracks which wheels,
 * hover blades and aerofoils are active, and counts down to a recalculation of averaged torque,
 * brake, acceleration, drag and suspension values. It also corrects sideways drift through one
 * wheel per frame and steers. PhysicsTick then turns the smoothed input and the cached averages
 * into per-wheel motor and brake torque, overspeed drag and airborne angular damping. Both ticks
 * share the smoothed input, _minRPMRatio and the cached averages, and do nothing until
 * InitialiseMachineWheels has registered the instance and set the rigidbody.
 */
using System;
using System.Collections.Generic;
using Framework.ES;
using Framework.Tick;
using Simulation;
using Svelto.DataStructures;
using UnityEngine;

/// <summary>
/// Centric component of wheels and wheel-derivatives.
/// </summary>
sealed class WheelManager : IComponent, ITickable, IPhysicallyTickable, IAlignmentRectifierPausable
{
    /// <summary>
    /// Tuning values shared by every WheelManager; WheelManagerData.Awake overwrites them from its
    /// inspector fields.
    /// </summary>
    public static InterpollationCurve torqueCurveType = InterpollationCurve.InverseSquare;

    public static InterpollationCurve accelerationCurveType = InterpollationCurve.FastIncrease;

    /// <summary>
    /// Differential scaling is blended between these two values by _minRPMRatio in
    /// ApplyMotorization, the first value at standstill and the second at full rpm.
    /// </summary>
    public static float differentialScalerMinSpeed;

    public static float differentialScalerMaxSpeed;

    /// <summary>
    /// Fraction of maxSteeringAngle removed when _minRPMRatio reaches 1; 0.6 leaves 40% of the
    /// angle at full rpm.
    /// </summary>
    public static float maxSteeringReduction;

    /// <summary>
    /// Multiplied by 2.2 in UpdateFriction to decide how fast tilting lowers the suspension target.
    /// </summary>
    public static float suspensionHeightReduction = 1f;

    public static float steeringSpeed;

    public static float maxSteeringAngle;

    Rigidbody RB;
    Transform T;

    IMachineControl _input;

    FasterList<CubeWheel> _wheels = new FasterList<CubeWheel>();
    FasterList<CubeTankTrack> _tankTracks = new FasterList<CubeTankTrack>();
    List<CubeHoverBlade> _hoverBlades = new List<CubeHoverBlade>();
    List<CubeAerofoil> _aerofoils = new List<CubeAerofoil>();
    /// <summary>
    /// The removed lists hold deactivated parts so that they can be moved back into the live lists
    /// once their GameObject is active again.
    /// </summary>
    List<CubeWheel> _removedWheels = new List<CubeWheel>();
    List<CubeHoverBlade> _removedHoverBlades = new List<CubeHoverBlade>();
    List<CubeAerofoil> _removedAerofoils = new List<CubeAerofoil>();
    bool _steeringStraight = true;
    /// <summary>
    /// Seconds for _accelScaler to climb from 0 to 1; it stays at 1 until the first recalculation.
    /// </summary>
    float _avgAcceleration = 1f;
    /// <summary>
    /// Position from 0 to 1 along the acceleration curve. It is reset to 0 whenever throttle
    /// direction or value changes, or a wheel backspins.
    /// </summary>
    float _accelScaler = 0f;
    /// <summary>
    /// Countdown to recalculating the cached wheel averages and suspension. Any value of 0 or less
    /// means no recalculation is pending.
    /// </summary>
    float _timeToWheelDataUpdate = 1f;
    private const float WHEEL_DATA_UPDATE_DELAY = 2f;

    float _timer = 1f;
    private const float DATA_UPDATE_RATE = 1f;
    float _lastInputForward = 0f;
    float _steerAngle = 0f;
    /// <summary>
    /// Round-robin index of the one wheel whose friction and orientation PeriodicUpdate refreshes
    /// this frame.
    /// </summary>
    int _wheelFrictionUpdateIndex = 0;
    WheelHit _hit;

    float _mass = 0f;
    /// <summary>
    /// Smallest ratio of a wheel's |rpm| to its load-adjusted rpm limit, unclamped, so values above
    /// 1 mean every wheel is over its limit.
    /// </summary>
    float _minRPMScalar = 0f;
    /// <summary>
    /// Clamped and smoothed copy of _minRPMScalar; it drives torque, steering reduction,
    /// differential and friction curves.
    /// </summary>
    float _minRPMRatio = 0f;
    float _avgMaxTorque = 0f;
    float _avgStoppingBrakeTorque = 0.0f;
    float _brakeTorque = 0f;
    float _aveDragBeyondMaxSpeed = 0f;
    /// <summary>
    /// Cleared while the alignment rectifier runs, which zeroes input, torque, drag, steering and
    /// drift correction.
    /// </summary>
    bool _functionalsEnabled = true;
    private const float DRIFT_MULT_MIN_SPEED = 5f;
    private const int ANGULAR_DRAG_MAX_OUT_WHEEL_COUNT = 6;
    private const float ANGULAR_DRAG = 0.283f;
    private bool _aWheelIsOnTheGround = true;
           
    /// <summary>
    /// Per-wheel scratch arrays for SetBalancedWheelSpecificSuspensionStiffness, sized once to the
    /// wheel count at initialisation.
    /// </summary>
    float[] _distances;
    float[] _ratiosInRange;
    float[] _valuesInRange;
    /// <summary>
    /// Eases toward a value between 0.12 and 0.95 during sideways slides and back toward 1
    /// otherwise; lower values weaken lateral friction.
    /// </summary>
    float _driftMultiplier = 1f;

    float _inputForwardRaw = 0f;
    /// <summary>
    /// Smoothed forward input used by every torque, steering and acceleration decision;
    /// _inputForwardRaw is only the unsmoothed read.
    /// </summary>
    float _inputForward = 0f;

    public WheelManager()
    {
    }

    /// <summary>
    /// Captures the rigidbody, input and wheels and collects hover blades, aerofoils and tank
    /// tracks from the machine's children. It then registers for both tick kinds and sizes the
    /// suspension arrays.
    /// </summary>
    public void InitialiseMachineWheels(Rigidbody machineRoot, IMachineControl input, ITicker ticker, CubeWheel[] wheels)
    {
        // With no wheels the manager is never registered with the ticker, so it stays inert.
        if(wheels.Length == 0)
        {
            return;
        }

        _input = input;
        RB = machineRoot;
        T = machineRoot.transform;

        _wheels.AddRange(wheels);
        CubeHoverBlade[] hoverBlades = machineRoot.GetComponentsInChildren<CubeHoverBlade>();
        _hoverBlades.AddRange(hoverBlades);
        CubeAerofoil[] aerofoils = machineRoot.GetComponentsInChildren<CubeAerofoil>();
        _aerofoils.AddRange(aerofoils);
        CubeTankTrack[] tankTracks = machineRoot.GetComponentsInChildren<CubeTankTrack>();
        _tankTracks.AddRange(tankTracks);

        ticker.Add(this);
        ticker.AddPhysical(this);
        // _mass is still 0 here, so this first pass sets every spring and damper to 0 until the
        // first recalculation about one second of ticks later.
        SetSuspensionStiffness();
    }

    /// <summary>
    /// Besides disabling input, this zeroes steering, throttle memory and acceleration ramp so the
    /// machine restarts from rest when the rectifier ends.
    /// </summary>
    public void AlignmentRectifierStarted()
    {
        _functionalsEnabled = false;
        _steerAngle = 0f;
        _lastInputForward = 0f;
        _accelScaler = 0f;
    }

    public void AlignmentRectifierEnded()
    {
        _functionalsEnabled = true;
    }

    /// <summary>
    /// Order matters: input is smoothed first, and UpdateCachedValues must run before steering
    /// because it refreshes _minRPMRatio and _lastInputForward.
    /// </summary>
    public void Tick(float deltaTime)
    {
        if (_functionalsEnabled)
        {
            _inputForwardRaw = _input.forwardAxis;
        }
        else
        {
            _inputForwardRaw = 0f;
        }

        // Dead zone: raw input below 0.1 in magnitude snaps the smoothed value straight to 0, so
        // no torque is applied.
        if (Mathf.Abs(_inputForwardRaw) < 0.1f)
        {
            const float INPUT_FORWARD_HARD_ZERO = 0f;           
            _inputForward = INPUT_FORWARD_HARD_ZERO;
        }
        else
        {
            const int INPUT_FORWARD_HARD_LERP_RATE = 50;
            // At 60 fps the step is 50 × 0.0167 ≈ 0.83 of the remaining gap per frame. From a
            // delta time of 0.02 s upward, Lerp's clamp makes it jump straight to the raw value.
            float lerpAmount = INPUT_FORWARD_HARD_LERP_RATE * deltaTime;
            _inputForward = Mathf.Lerp(_inputForward, _inputForwardRaw, lerpAmount);
        }

        // Kinematic or inactive bodies skip all wheel logic, though input smoothing above still
        // runs.
        if (RB != null && !RB.isKinematic && RB.gameObject.activeInHierarchy)
        {
            UpdateCachedValues(deltaTime);
            UpdateValues(deltaTime);
            PeriodicUpdate(deltaTime);

            ApplySteering(deltaTime);
        }
    }

    /// <summary>
    /// Applies torque first, then overspeed drag, then airborne angular damping, using values
    /// cached by the latest Tick.
    /// </summary>
    public void PhysicsTick(float fixedDeltaTime)
    {
        if (RB == null || RB.isKinematic || RB.gameObject.activeInHierarchy == false)
        {
            return;
        }
        ApplyMotorization(fixedDeltaTime);
        ApplyDrag(fixedDeltaTime);
        ApplyAngularDrag(fixedDeltaTime);
    }

    /// <summary>
    /// Refreshes the hover blade and aerofoil lists once every DATA_UPDATE_RATE seconds rather than
    /// every frame.
    /// </summary>
    private void UpdateValues(float dt)
    {
        _timer -= dt;
        if (_timer <= 0)
        {
            UpdateLists();
            _timer = DATA_UPDATE_RATE;
        }
    }

    /// <summary>
    /// Moves hover blades and aerofoils between live and removed lists as their GameObjects
    /// deactivate or reactivate. Any move requests a recalculation.
    /// </summary>
    private void UpdateLists()
    {
        bool disruptWheelSettings = false;

        for (int j = _hoverBlades.Count - 1; j >= 0; j--)
        {
            if (_hoverBlades[j] != null && _hoverBlades[j].gameObject.activeSelf == false)
            {
                _removedHoverBlades.Add(_hoverBlades[j]);
                GameUtility.UnorderredListRemoveAt(_hoverBlades, j);

                disruptWheelSettings = true;
            }
        }

        for (int j = _removedHoverBlades.Count - 1; j >= 0; j--)
        {
            if (_removedHoverBlades[j] != null && _removedHoverBlades[j].gameObject.activeSelf == true)
            {
                _hoverBlades.Add(_removedHoverBlades[j]);
                GameUtility.UnorderredListRemoveAt(_removedHoverBlades, j);

                disruptWheelSettings = true;
            }
        }

        for (int j = _aerofoils.Count - 1; j >= 0; j--)
        {
            if (_aerofoils[j] != null && _aerofoils[j].gameObject.activeSelf == false)
            {
                _removedAerofoils.Add(_aerofoils[j]);
                GameUtility.UnorderredListRemoveAt(_aerofoils, j);

                disruptWheelSettings = true;
            }
        }

        for (int j = _removedAerofoils.Count - 1; j >= 0; j--)
        {
            if (_removedAerofoils[j] != null && _removedAerofoils[j].gameObject.activeSelf == true)
            {
                _aerofoils.Add(_removedAerofoils[j]);
                GameUtility.UnorderredListRemoveAt(_removedAerofoils, j);

                disruptWheelSettings = true;
            }
        }

        // Force an early recalculation of wheel values 
        if (disruptWheelSettings && _timeToWheelDataUpdate <= 0)
        {
            // Waits 2 s here, against 0.5 s for wheel or mass changes in UpdateCachedValues. A
            // countdown that is already running is neither restarted nor shortened.
            _timeToWheelDataUpdate = WHEEL_DATA_UPDATE_DELAY;
        }
    }

    /// <summary>
    /// Each frame it detects mass and wheel-set changes, runs any pending recalculation when its
    /// countdown expires, and updates the rpm ratio. It also resets the acceleration ramp on new
    /// throttle input.
    /// </summary>
    private void UpdateCachedValues(float deltaTime)
    {
        bool disruptWheelSettings = false;

        // Masses are compared after rounding, so drift below half a unit, for example 100.0 to
        // 100.4, does not trigger a recalculation.
        if (Mathf.RoundToInt(RB.mass) != Mathf.RoundToInt(_mass))
        {
            _mass = RB.mass;
            disruptWheelSettings = true;
        }

        // Recomputed from scratch each frame: true if any non-null wheel reports ground contact,
        // including one found inactive in the same pass.
        _aWheelIsOnTheGround = false;
        for (int j = _wheels.Count - 1; j >= 0; --j)
        {
            if (_wheels[j] != null && _wheels[j].wheelOnGround)
            {
                _aWheelIsOnTheGround = true;
            }

            if (_wheels[j] != null && _wheels[j].gameObject.activeSelf == false)
            {
                _removedWheels.Add(_wheels[j]);
                GameUtility.UnorderredListRemoveAt(_wheels, j);

                disruptWheelSettings = true;
            }
            else if (_wheels[j] == null)
            {
                // Destroyed wheels are dropped outright, not kept in _removedWheels, and do not
                // trigger a recalculation.
                GameUtility.UnorderredListRemoveAt(_wheels, j);
            }
        }

        for (int j = _removedWheels.Count - 1; j >= 0; --j)
        {
            if (_removedWheels[j] != null && _removedWheels[j].gameObject.activeSelf == true)
            {
                _wheels.Add(_removedWheels[j]);
                GameUtility.UnorderredListRemoveAt(_removedWheels, j);
                disruptWheelSettings = true;
            }
        }

        // Force an early recalculation of wheel values 
        if (disruptWheelSettings && _timeToWheelDataUpdate <= 0)
        {
            _timeToWheelDataUpdate = 0.5f;
        }

        // Start-up counts down from the initial 1 s, so the first real averages and springs appear
        // after about one second of ticks.
        if (_timeToWheelDataUpdate > 0)
        {
            _timeToWheelDataUpdate -= deltaTime;
            if (_timeToWheelDataUpdate <= 0)
            {
                // CalculateBrakeTorque also writes massPerWheel into each wheel, which
                // GetMinRPMScalar reads every frame.
                _avgMaxTorque = GetAvgMaxTorque();
                CalculateBrakeTorque();
                _avgStoppingBrakeTorque = GetAvgStoppingBrakeTorque();
                _avgAcceleration = GetAvgAcceleration();
                _aveDragBeyondMaxSpeed = GetAveDragBeyondMaxSpeed();

                SetSuspensionStiffness();
            }
        }

        _minRPMScalar = GetMinRPMScalar();
        // The ratio eases toward the clamped scalar at 4 × deltaTime of the gap per frame,
        // softening rpm spikes.
        _minRPMRatio = Mathf.Lerp(_minRPMRatio, Mathf.Clamp01(_minRPMScalar), 4 * deltaTime);

        // While the smoothed input is still easing toward a new value, each change resets the
        // ramp, so acceleration only builds once the input holds steady.
        if (_inputForward != 0 && _inputForward != _lastInputForward)
        {
            _accelScaler = 0f;
        }

        _lastInputForward = _inputForward;
    }

    

    /// <summary>
    /// For each motorized wheel it sets the rpm limits, the throttle multiplier and the motor and
    /// brake torque. Torque is split by side and by differential steering, and limited by overspeed
    /// and backspin checks.
    /// </summary>
    private void ApplyMotorization(float fixedDeltaTime)
    {
        // Update and retrieve engine control values
        float throttleValue = Mathf.Abs(_inputForward);                                              // Value of 'forward' axis from player input, from 0 to 1
        float accelerationCurveResult = GetAcceleration();                                           // Interpolates from 0 to 1 as throttle value increases and decreases from 0 (between 0 and _avgAcceleration of time)
        float torqueCurveResult = GetAvgTorque();                                                    // Interpolates from 0 to _avgMaxTorque as _minRPMRatio goes from 0 to 1
        float avgTorqueToApply = (_inputForward == 0 || !_functionalsEnabled) ? 0f : _inputForward * accelerationCurveResult * torqueCurveResult; // For applying torque to Colliders

        // Calculate differential scaling – how much cornering / turning affects motor RPMs
        float differentialScaling = (1f - _minRPMRatio) * differentialScalerMinSpeed + (_minRPMRatio) * differentialScalerMaxSpeed; // If it goes above 1f, some wheels will start backspinning in order to turn.

        // Calculate treads factor - the more active tracks, the lower the rev limit.
        Vector3 transformDirectionRight = RB.transform.right;          // Reduce function calls in inner loop
        int wheelsCount = _wheels.Count;
        int tracksCount = 0;
        foreach (CubeTankTrack track in _tankTracks)
        {
            if (track.gameObject.activeInHierarchy)
            {
                tracksCount++;
            }
        }
        // Each active track removes 22% of the rev limit, down to a floor of 40%: one track gives
        // 0.78, and three give 0.34, clamped to 0.4.
        float treadsFactor = Mathf.Clamp(1f - (tracksCount * 0.22f), 0.4f, 1f);

        for (int j = wheelsCount - 1; j >= 0; --j)
        {
            CubeWheel wheel = _wheels[j];

            if (wheel.IsMotorized)
            {
                // Limits are rebuilt every physics step from the wheel's base values, so track
                // count changes apply immediately.
                wheel.maxRPM = wheel.oc_maxRPM * treadsFactor * wheel.rpmModifierValue;
                wheel.maxRPMHeavy = wheel.oc_maxRPMHeavy * treadsFactor * wheel.rpmModifierValue;

                // Update wheel load/heat
                if (throttleValue > 0.1f)
                {
                    // Below 0.1 throttle the multiplier is 1, so the limiter and brake thresholds
                    // below use the full rpm limit.
                    wheel.throttleMultiplier = throttleValue;
                }
                else
                {
                    wheel.throttleMultiplier = 1f;
                }

                // Determine which side of the vehicle the wheel is on
                float dotProduct = Vector3.Dot(transformDirectionRight, wheel.transform.up);
                // Wheels whose up axis points along the vehicle's right get -1, so motor torque
                // and measured rpm are mirrored for wheels on opposite sides.
                float leftSided = (dotProduct > 0f) ? -1f : 1f;

                float localBrakeTorque = _brakeTorque;
                float torquePerWheelApply = avgTorqueToApply;
                float wheelColliderRPM = wheel.wheelCollider.rpm;
                float absRPM = Mathf.Abs(wheel.wheelCollider.rpm);

                bool setBrakeTorque = true;
                bool lerpBrakeTorque = absRPM > wheel.maxRPM * wheel.throttleMultiplier * 0.2f && throttleValue > 0.1f; // Absolute RPM over 20% of max at cruise throttle target value
                // Example: maxRPM 1000 at throttle 0.5 gives a threshold of 100 rpm. Above it the
                // brake is set directly to a quarter of _brakeTorque instead of easing.
                if (lerpBrakeTorque)
                {
                    localBrakeTorque = _brakeTorque * 0.25f;
                    setBrakeTorque = false;
                }

                // Backspin means the input sign differs from the side-corrected wheel rpm sign. It
                // overrides the light brake above, cuts torque and eases toward the full stopping
                // brake.
                if (throttleValue > 0.1f && Mathf.Sign(_inputForward) != Mathf.Sign(wheelColliderRPM * leftSided) && absRPM > 1f)
                {
                    // Backspinning hard brakes - brake until you are moving the correct direction
                    _accelScaler = 0f;
                    torquePerWheelApply = 0f;
                    localBrakeTorque = _avgStoppingBrakeTorque;
                    setBrakeTorque = true;
                }
                else if (absRPM > wheel.maxRPM * wheel.throttleMultiplier)
                {
                    // RPM limiter, activates once max speed is exceeded
                    torquePerWheelApply = 0f;
                }

                // Calculate Diff and cornering speed change
                float differentialSteeringScaler = 1f + (_input.horizontalAxis * (-leftSided) * differentialScaling);

                float torqueCurveScaledResult = torquePerWheelApply;
                // Example: differentialScaling 0.2 and full right input give a scaler of 0.8 on
                // wheels with leftSided 1 and 1.2 on wheels with -1, so one side drives harder.
                wheel.wheelCollider.motorTorque = torqueCurveScaledResult * leftSided * differentialSteeringScaler;

                // Braking
                if (setBrakeTorque)
                {
                    // setBrakeTorque true means the brake eases toward its target at 5 ×
                    // fixedDeltaTime, while false writes the light cruising brake at once.
                    wheel.wheelCollider.brakeTorque = Mathf.Lerp(wheel.wheelCollider.brakeTorque, localBrakeTorque, 5 * fixedDeltaTime);     // Smooth brake changes
                }
                else
                {
                    wheel.wheelCollider.brakeTorque = localBrakeTorque;
                }

                wheel.UpdateLoad();
            }
        }
    }

    /// <summary>
    /// Moves a shared steer angle toward the input at steeringSpeed degrees per second, with a
    /// range narrowed as rpm rises. It then writes the angle to every steerable wheel.
    /// </summary>
    private void ApplySteering(float deltaTime)
    {
        float minRPMReductionEffectScalar = 1f - maxSteeringReduction;
        // steeringReduction runs from 1 at rest down to 1 - maxSteeringReduction at full rpm; 0.6
        // at ratio 1 gives 0.4, and 25° then becomes a 10° range.
        float steeringReduction = minRPMReductionEffectScalar + maxSteeringReduction * (1f - _minRPMRatio);

        if (_inputForward == 0)
        {
            // Allow some steering at low speed again, so you can turn faster if you apply brake and total rev down then turn
            steeringReduction = Mathf.Clamp01(steeringReduction * 1.01f);
        }

        float absHorizontalInput = Mathf.Abs(_input.horizontalAxis);
        float maxAngleDelta = maxSteeringAngle * steeringReduction;
        // Partial input lowers this target, so the angle steps back and forth around
        // maxSteeringAngle × |input| instead of reaching the clamp.
        float maximumSteeringAngle = Mathf.Max(maxSteeringAngle * absHorizontalInput, maxAngleDelta * absHorizontalInput);
        
        if (_input.horizontalAxis != 0 && _functionalsEnabled)
        {
            // An angle beyond the target steps back toward 0, snapping to 0 when the remaining
            // angle is smaller than one step.
            if (Mathf.Abs(_steerAngle) > maximumSteeringAngle)
            {
                _steerAngle -= (Mathf.Sign(_steerAngle) * steeringSpeed * deltaTime);
                if (steeringSpeed * deltaTime > Mathf.Abs(_steerAngle))
                {
                    _steerAngle = 0f;
                }
            }
            else
            {
                float leftSided = Mathf.Sign(_input.horizontalAxis);
                _steerAngle += leftSided * steeringSpeed * deltaTime;
                // At 100°/s and 0.02 s per frame the angle moves 2° per frame, reaching 25° in
                // about 13 frames.
                _steerAngle = Mathf.Clamp(_steerAngle, -maxAngleDelta, maxAngleDelta);
                _steeringStraight = false;
            }
        }
        else if (!_steeringStraight)
        {
            // With no input the angle returns to centre at the same rate. _steeringStraight then
            // stops this work until the next steering input.
            _steerAngle -= (Mathf.Sign(_steerAngle) * steeringSpeed * deltaTime);
            if (steeringSpeed * deltaTime > Mathf.Abs(_steerAngle))
            {
                _steerAngle = 0f;
                _steeringStraight = true;
            }
        }

        for (int i = _wheels.Count - 1; i >= 0; --i)
        {
            CubeWheel wheel = _wheels[i];
            if (wheel.steerable)
            {
                float toggle = (wheel.cubeInput.ToggleTurningInput) ? -1f : 1f;
                // The shared angle is scaled per wheel and negated for wheels whose
                // ToggleTurningInput is set.
                wheel.wheelCollider.steerAngle = _steerAngle * wheel.steeringModifierValue * toggle;
            }
        }
    }

    /// <summary>
    /// Applies a braking acceleration against velocity once even the slowest wheel exceeds its rpm
    /// limit by more than 5%, and only while grounded.
    /// </summary>
    private void ApplyDrag(float fixedDeltaTime)
    {
        if (_functionalsEnabled && _aWheelIsOnTheGround && _minRPMScalar > 1.05f)
        {
            float speedInMS = _minRPMScalar - 1f;
            // Example: a scalar of 1.2 with drag 10 gives 2 m/s² of braking. The clamp to |v| / dt
            // keeps one step from reversing the velocity.
            float appliedDragForce = -1f * Mathf.Clamp(speedInMS * _aveDragBeyondMaxSpeed, 0, RB.velocity.magnitude / fixedDeltaTime);
            RB.AddForce(RB.velocity.normalized * appliedDragForce, ForceMode.Acceleration);
        }
    }

    /// <summary>
    /// While airborne, damps rotation about the local axes other than y, so pitch and roll are
    /// damped but yaw is not. It is scaled by wheel count and skipped for machines with several
    /// aerofoils, hover blades or tracks.
    /// </summary>
    private void ApplyAngularDrag(float fixedDeltaTime)
    {
        int wheelCount = _wheels.Count;
        if (_aWheelIsOnTheGround == false && _functionalsEnabled && wheelCount > 0 && _aerofoils.Count <= 1 && _hoverBlades.Count <= 1 && _tankTracks.Count <= 1)
        {
            for (int i = 0; i < wheelCount; ++i)
            {
                // If any wheel on a vehicle has a stay up package, do not attempt to apply stabilization drag or it affects steering.
                if (_wheels[i].Level >= 6)
                {
                    return;
                }
            }

            // Calculate angular drag scaler based on wheel counts from 0 to ANGULAR_DRAG_MAX_OUT_WHEEL_COUNT.
            // This is to reduce the too-easy-to-land problem with high wheel counts.
            float angularDragScaler = Mathf.Min(1f, (float)wheelCount / ANGULAR_DRAG_MAX_OUT_WHEEL_COUNT);
            // Example: 3 wheels give 0.5, 6 or more give 1, and 2 wheels give 0.333 × 0.25 ≈
            // 0.083.
            if (wheelCount <= 2)
            {
                angularDragScaler *= 0.25f;
            }

            // Apply angular drag in local space Y direction.
            Vector3 localAngularDrag = RB.GetLocalAngularVelocity();
            // Zeroing local y keeps spin about the vehicle's up axis, so only pitch and roll are
            // damped.
            localAngularDrag.y = 0;
            // At 50 Hz with a scaler of 1, about 0.57% of pitch and roll rate is removed each
            // step.
            RB.angularVelocity -= T.TransformDirection(localAngularDrag) * Mathf.Clamp01(ANGULAR_DRAG * fixedDeltaTime * angularDragScaler);
        }
    }

    /// <summary>
    /// Returns the lowest |rpm| / load-adjusted limit across all wheels, or 0 when there are none.
    /// </summary>
    private float GetMinRPMScalar()
    {
        if (_wheels.Count == 0)
        {
            return 0;
        }

        float result = float.MaxValue;

        for (int i = _wheels.Count - 1; i >= 0; --i)
        {
            CubeWheel wheel = _wheels[i];
            // Example: massPerWheel 150, massMaxSpeed 100, modifier 1 and invMassRange 0.01 give
            // an interpolation of 0.5. maxRPM 1000 and maxRPMHeavy 600 then set the limit at 800,
            // so 400 rpm reads 0.5.
            float interpolation = 1f - Mathf.Clamp01((wheel.massPerWheel - (wheel.massMaxSpeed * wheel.carrymassModifierValue)) * wheel.invMassRange);
            float heroScaler = wheel.maxRPMHeavy + interpolation * (wheel.maxRPM - wheel.maxRPMHeavy);

            float rpm = Mathf.Abs(wheel.wheelCollider.rpm) / heroScaler;
            result = Mathf.Min(result, rpm);
        }

        return result;
    }

    /// <summary>
    /// The counter increments for every wheel, so motorized maxTorque is averaged over all wheels:
    /// two motorized wheels at 100 plus two free wheels give 50.
    /// </summary>
    private float GetAvgMaxTorque()
    {
        float accumulatedTorque = 0;
        int motorWheelCount = 0;

        for (int i = _wheels.Count - 1; i >= 0; --i)
        {
            CubeWheel wheel = _wheels[i];
            if (wheel.motorized)
            {
                accumulatedTorque += wheel.maxTorque;
            }
            motorWheelCount++;
        }

        if (motorWheelCount > 0)
        {
            accumulatedTorque /= motorWheelCount;
        }

        return accumulatedTorque;
    }

    private float GetAvgTorque()
    {
        float torqueScale = InterpollationCurves.GetCurve(_minRPMRatio, 1, torqueCurveType);
        return _avgMaxTorque * torqueScale;
    }

    /// <summary>
    /// Averages each wheel's motorized or free-wheel brake torque into _brakeTorque. Along the way
    /// it stores each wheel's share of body mass, less its own mass and divided by a
    /// diminishing-returns scale for the wheel count.
    /// </summary>
    private void CalculateBrakeTorque()
    {
        _brakeTorque = 0f;
        float minimumBrakeTorque = 0f;
        int wheelCount = 0;

        float avgMassPerWheel = _mass / _wheels.Count;

        for (int i = _wheels.Count - 1; i >= 0; --i)
        {
            CubeWheel wheel = _wheels[i];
            wheel.massPerWheel = Mathf.Max(avgMassPerWheel - wheel.wheelMass, 0f) / wheel.diminishingReturns.CalculateDiminishingReturnsScale(_wheels.Count);            // Calculate a mass per wheel and pass that into all wheels

            if (wheel.motorized)
            {
                _brakeTorque += wheel.motorizedBrakeTorque;
            }
            else
            {
                _brakeTorque += wheel.freeWheelBrakeTorque;
            }

            wheelCount++;
        }

        if (minimumBrakeTorque > _brakeTorque)
        {
            _brakeTorque = minimumBrakeTorque;
        }

        if (wheelCount > 0)
        {
            _brakeTorque /= wheelCount;
        }
    }

    /// <summary>
    /// Plain mean of every wheel's stoppingBrakeTorque, used for backspin braking.
    /// </summary>
    private float GetAvgStoppingBrakeTorque()
    {
        float accumulatedTorque = 0;
        int wheelCount = 0;

        for (int i = _wheels.Count - 1; i >= 0; --i)
        {
            accumulatedTorque += _wheels[i].stoppingBrakeTorque;
            wheelCount++;
        }

        if (wheelCount > 0)
        {
            accumulatedTorque /= wheelCount;
        }

        return accumulatedTorque;
    }

    /// <summary>
    /// As in GetAvgMaxTorque, the motorized sum is divided by the total wheel count.
    /// </summary>
    private float GetAvgAcceleration()
    {
        float accumulatedRate = 0f;
        int motorWheelCount = 0;

        for (int i = _wheels.Count - 1; i >= 0; --i)
        {
            CubeWheel wheel = _wheels[i];
            if (wheel.motorized)
            {
                accumulatedRate += wheel.acceleration;
            }
            motorWheelCount++;
        }

        if (motorWheelCount > 0)
        {
            accumulatedRate /= motorWheelCount;
        }

        return accumulatedRate;
    }

    /// <summary>
    /// Averages aveDragBeyondMaxSpeed over every wheel, motorized or not.
    /// </summary>
    private float GetAveDragBeyondMaxSpeed()
    {
        float accumulatedDragForce = 0f;
        int motorWheelCount = 0;

        for (int i = _wheels.Count - 1; i >= 0; --i)
        {
            CubeWheel wheel = _wheels[i];
            accumulatedDragForce += wheel.aveDragBeyondMaxSpeed;
            motorWheelCount++;
        }

        if (motorWheelCount > 0)
        {
            accumulatedDragForce /= motorWheelCount;
        }

        return accumulatedDragForce;
    }

    /// <summary>
    /// Ramps _accelScaler down with no input and up while input is unchanged, by deltaTime /
    /// _avgAcceleration per call. With _avgAcceleration 2 and 0.02 s steps, a full ramp takes 100
    /// calls.
    /// </summary>
    private float GetAcceleration()
    {
        if (_inputForward == 0)
        {
            _accelScaler = Mathf.Clamp01(_accelScaler - Time.deltaTime / _avgAcceleration);
        }
        else if (_lastInputForward == _inputForward)
        {
            _accelScaler = Mathf.Clamp01(_accelScaler + Time.deltaTime / _avgAcceleration);
        }
        return InterpollationCurves.GetCurve(_accelScaler, 1, accelerationCurveType);
    }

    /// <summary>
    /// Each frame it updates the drift multiplier for the whole body, but refreshes friction and
    /// orientation for only one wheel. It then trims sideways velocity if that wheel is grounded.
    /// </summary>
    private void PeriodicUpdate(float deltaTime)
    {
        if (_wheels.Count == 0 || !_functionalsEnabled)
        {
            return;
        }

        // Only update a single wheel per Update to distribute loads over time.
        _wheelFrictionUpdateIndex++;
        // The index is advanced before use, so with several wheels the first frame updates index
        // 1, not 0.
        if (_wheelFrictionUpdateIndex >= _wheels.Count)
        {
            _wheelFrictionUpdateIndex = 0;
        }

        Vector3 worldVelocity = RB.velocity;
        Vector3 localVelocity = T.InverseTransformDirection(worldVelocity);

        float localVelocityAbsX = Mathf.Abs(localVelocity.x);
        if (localVelocityAbsX > DRIFT_MULT_MIN_SPEED)
        {
            // Example: sideways speed 7 gives 1 - 2/5 = 0.6. Speeds of 10 or more clamp to 0.12,
            // and just above 5 the value clamps to 0.95.
            float driftMult = 1 - ((localVelocityAbsX - DRIFT_MULT_MIN_SPEED) / DRIFT_MULT_MIN_SPEED);
            _driftMultiplier = Mathf.Lerp(_driftMultiplier, Mathf.Clamp(driftMult, 0.12f, 0.95f), 12f * deltaTime);
        }
        else
        {
            _driftMultiplier = Mathf.Lerp(_driftMultiplier, 1f, 3f * deltaTime);
        }

        // Only this wheel's ground contact gates the sideways correction below for the whole body.
        CubeWheel wheel = _wheels[_wheelFrictionUpdateIndex];

        bool onGround;
        UpdateFriction(wheel, localVelocity, out onGround);
        UpdateWheelColliderOrientation(wheel);

        // Counteract sideways drifting
        if (onGround && Mathf.Abs(localVelocity.x) > 1f)
        {
            // Identify orthogonal velocity to cancel out
            if (wheel.Level == 6)
            {
                localVelocity.x = Mathf.Lerp(localVelocity.x, 0f, 6f * deltaTime);
            }
            else
            {
                // With _driftMultiplier at 1 the rate is 2.5 × deltaTime, and at 0.12 it is about
                // 4.7 × deltaTime, so harder drifts are corrected faster.
                localVelocity.x = Mathf.Lerp(localVelocity.x, 0f, 5f * deltaTime * (1f - _driftMultiplier * 0.5f));
            }

            // Forward and vertical local components are unchanged, so the velocity change only
            // alters the sideways part.
            Vector3 worldCancelVelocity = T.TransformDirection(localVelocity) - worldVelocity;
            RB.AddForce(worldCancelVelocity, ForceMode.VelocityChange);
        }
    }

    /// <summary>
    /// When the wheel touches a collider, it rebuilds the friction curves from the surface's
    /// dynamic friction, drift and rpm ratio. Independently of contact, it lowers the suspension
    /// target as the wheel tilts away from world up.
    /// </summary>
    private void UpdateFriction(CubeWheel wheel, Vector3 localVelocity, out bool onGround)
    {
        WheelCollider wheelCollider = wheel.wheelCollider;
        WheelFriction friction = wheel.friction;
        onGround = false;

        if(wheelCollider.GetGroundHit(out _hit))
        {
            if (_hit.collider != null)
            {
                onGround = true;

                // Used when the ground collider has no physic material; with a material both
                // multipliers take its dynamicFriction.
                float frictionMultiplier = 0.67f;
                float sidewaysFrictionMult = 0.51f;

                // Use sharedMaterial so as not to create a clone of the collider's physic material
                if (_hit.collider.sharedMaterial != null)
                {
                    frictionMultiplier = _hit.collider.sharedMaterial.dynamicFriction;
                    sidewaysFrictionMult = _hit.collider.sharedMaterial.dynamicFriction;
                }

                if (Mathf.Abs(wheelCollider.steerAngle) > 3f)
                {
                    sidewaysFrictionMult *= 1.33f;                                  // Increase sideways friction during steering to stop sliding while turning
                }

                wheelCollider.forwardFriction = friction.GetForwardWheelFrictionCurve(frictionMultiplier * Mathf.Clamp(_driftMultiplier, 0.67f, 1f), _minRPMRatio);
                wheelCollider.sidewaysFriction = friction.GetSidewaysWheelFrictionCurve(sidewaysFrictionMult * _driftMultiplier * 0.983f, _minRPMRatio);
            }
        }

        // Get local up vector of the wheel and dot to world up to get scaler
        float dot = Vector3.Dot(wheel.wheelColliderTransform.up, Vector3.up);

        // Reduce the suspension target position the more the wheel is tilted away from world up
        dot = Mathf.Clamp01(dot);
        // Example with suspensionHeightReduction 2 (factor 4.4): a 30° tilt gives dot 0.866, and 1
        // - 0.134 × 4.4 ≈ 0.41 of the initial target.
        dot = 1f - ((1f - dot) * (suspensionHeightReduction * 2.2f));

        // Configure spring parameters
        JointSpring jointSpring = wheel.wheelCollider.suspensionSpring;
        jointSpring.targetPosition = dot * wheel.initialTargetPosition;
        wheel.wheelCollider.suspensionSpring = jointSpring;
    }

    private void UpdateWheelColliderOrientation(CubeWheel wheel)
    {
        Vector3 wcTrRight = wheel.wheelColliderTransform.right;
        Vector3 wcTrForward = Vector3.Cross(Vector3.up, wcTrRight);
        // With right along world X, forward is -Z and wcTrUp is world down, so wcTrUp is the
        // downward direction perpendicular to the collider's right axis.
        Vector3 wcTrUp = Vector3.Cross(wcTrForward, wcTrRight);

        // Turning -up onto wcTrUp rolls the collider about its own right axis until its up matches
        // world up as closely as that axis allows.
        wheel.wheelColliderTransform.rotation = Quaternion.FromToRotation(-wheel.wheelColliderTransform.up, wcTrUp) * wheel.wheelColliderTransform.rotation;
    }

    /// <summary>
    /// The scratch arrays are allocated only on the first call, sized to the wheel count at that
    /// moment.
    /// </summary>
    private void SetSuspensionStiffness()
    {
        if (_distances == null)
        {
            _distances = new float[_wheels.Count];
            _ratiosInRange = new float[_wheels.Count];
            _valuesInRange = new float[_wheels.Count];
        }

        SetBalancedWheelSpecificSuspensionStiffness();     
    }

    /// <summary>
    /// Splits the machine's mass across wheel springs by each wheel's fore-aft position relative to
    /// the centre of mass, then sets spring and damper per wheel.
    /// </summary>
    private void SetBalancedWheelSpecificSuspensionStiffness()
    {
        int wheelCount = _wheels.Count;
        if (wheelCount == 0)
        {
            return;
        }

        Vector3 centerOfMassBefore = RB.worldCenterOfMass;

        float maxDistanceToCenterOfMass = float.MinValue;
        float minDistanceToCenterOfMass = float.MaxValue;

        Vector3 vehicleForward = RB.transform.forward;
        for (int i = 0; i < wheelCount; ++i)
        {
            // Distances along the vehicle's forward axis are rounded to 0.1, so wheels within a
            // few centimetres count as level.
            _distances[i] = (float)Math.Round(Vector3.Dot(_wheels[i].T.position - centerOfMassBefore, vehicleForward), 1);
            if (_distances[i] > maxDistanceToCenterOfMass)
            {
                maxDistanceToCenterOfMass = _distances[i];
            }
            if (_distances[i] < minDistanceToCenterOfMass)
            {
                minDistanceToCenterOfMass = _distances[i];
            }
        }

        float normalizedRange = maxDistanceToCenterOfMass - minDistanceToCenterOfMass;
        // When all wheels sit within 0.1 of each other, a range of 1 avoids dividing by a tiny
        // span.
        if (normalizedRange < 0.1f)
        {
            normalizedRange = 1f;
        }

        float maxAbsDistanceToCenterOfMass = Mathf.Abs(maxDistanceToCenterOfMass) / normalizedRange;
        float minAbsDistanceToCenterOfMass = Mathf.Abs(minDistanceToCenterOfMass) / normalizedRange;
        float minAbsValue = Mathf.Min(maxAbsDistanceToCenterOfMass, minAbsDistanceToCenterOfMass);
        float maxAbsValue = Mathf.Max(maxAbsDistanceToCenterOfMass, minAbsDistanceToCenterOfMass);
        float rangeAbsValue = maxAbsValue - minAbsValue;

        int inRangeCount = 0;
        float inRangeFrontDiffSum = 0;
        float inRangeRearDiffSum = 0;
        for (int i = 0; i < wheelCount; ++i)
        {
            float rangeValue = (_distances[i] - minDistanceToCenterOfMass);
            // Ratio 0 marks the rearmost wheel and 1 the frontmost.
            _ratiosInRange[i] = rangeValue / normalizedRange;

            float wheel0RangeApplied = 1f - (minAbsDistanceToCenterOfMass + (_ratiosInRange[i] * rangeAbsValue));
            // Only wheels strictly between the ends, with ratios from 0.05 to 0.95, adjust the
            // base offset used below.
            if (_ratiosInRange[i] > 0.05f && _ratiosInRange[i] < 0.95f)
            {
                inRangeCount++;
                inRangeFrontDiffSum += 0.5f * wheel0RangeApplied * (1f - _ratiosInRange[i]);
                inRangeRearDiffSum += 0.5f * wheel0RangeApplied * _ratiosInRange[i];
            }
        }

        if (inRangeCount > 0)
        {
            float _inRangeFrontDiff = inRangeFrontDiffSum / inRangeCount;
            inRangeRearDiffSum /= inRangeCount;
            minAbsDistanceToCenterOfMass -= inRangeRearDiffSum;
        }

        float valueInRangeSum = 0;
        for (int i = 0; i < wheelCount; ++i)
        {
            // Example: rear wheel at -1 and front wheel at +2 give a range of 3, minAbs 1/3 and
            // rangeAbs 1/3. The rear wheel then gets 2/3 and the front 1/3.
            _valuesInRange[i] = Mathf.Clamp01(1f - (minAbsDistanceToCenterOfMass + (_ratiosInRange[i] * rangeAbsValue)));
            valueInRangeSum += _valuesInRange[i];
        }

        // If the weights nearly vanish, every wheel falls back to an equal share.
        if (valueInRangeSum < 0.1f)
        {
            for (int i = 0; i < wheelCount; ++i)
            {
                _valuesInRange[i] = 1f;
                valueInRangeSum += 1;
            }
        }

        int localSuspensionCount = wheelCount + _hoverBlades.Count + _aerofoils.Count;
        // Hover blades and aerofoils count as suspensions, so 4 wheels plus 2 blades on 600 mass
        // leave 400 for the wheels.
        float massPerSuspension = _mass * ((float)wheelCount / localSuspensionCount);
        for (int i = 0; i < wheelCount; ++i)
        {
            CubeWheel wheel = _wheels[i];
            float massPerWheel = massPerSuspension;
            // The cap scales with wheel count: maxMassPerWheeel × wheelCount.
            float massPerWheelBoundary = wheel.maxMassPerWheeel * wheelCount;
            if (massPerWheel > massPerWheelBoundary)
            {
                massPerWheel = massPerWheelBoundary;
            }

            // Each wheel's share is its weight over the sum, so the shares across all wheels add
            // up to 1.
            float percentageToApply = _valuesInRange[i] / valueInRangeSum;
            float suspensionValue = massPerWheel * wheel.springPerMass * percentageToApply;
            if (suspensionValue < 0f)
            {
                suspensionValue = 0f;
                Debug.LogException(new Exception("Setting wheel spring to negative spring :( Some wheel setup is broken."));
            }
            JointSpring jointSpring = wheel.wheelCollider.suspensionSpring;

            // Level 6 wheels get a stiffer spring factor (0.97 against 0.9) and less than half the
            // damping multiplier.
            if (wheel.Level == 6)
            {                
                jointSpring.spring = suspensionValue * 0.97f;
                jointSpring.damper = suspensionValue * wheel.damperPerSpring * 11.2f;
            }
            else
            {                
                jointSpring.spring = suspensionValue * 0.9f;
                jointSpring.damper = suspensionValue * wheel.damperPerSpring * 25f;
            }

            wheel.wheelCollider.suspensionSpring = jointSpring;
        }
    }

    private void DrawDebug()
    {
    }
}
