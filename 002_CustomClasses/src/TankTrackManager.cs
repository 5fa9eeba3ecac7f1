/*
 * Drives the tracks of one machine. Each frame it reads the control axes through dead zones. Each
 * physics step it refreshes its cached mass, its track list and each track's RPM, then computes
 * one torque shared by every track from averaged track data and an acceleration ramp. A per-track
 * turn sign is applied to that torque before each track receives its torque and brake torque.
 * Changes in mass or track membership start a delayed recompute of the averaged values and
 * suspension data. InitialiseMachineTankTracks must run before SetOwner, because SetOwner uses the
 * modifier container stored during initialisation.
 */
using System.Collections.Generic;
using CustomClasses;
using Framework.ES;
using Framework.Tick;
using Simulation;
using UnityEngine;

/// <summary>
/// Manages a set of tracks, particularly when AI is controlling them
/// </summary>
internal sealed class TankTrackManager : IComponent, IAssignOwner, ITickable, IPhysicallyTickable, IAlignmentRectifierPausable
{
    /// <summary>
    /// Shapes the averaged RPM ratio into the factor that scales the averaged max torque in
    /// GetAvgTorque.
    /// </summary>
    [Config(Header = "Tank Tracks", Description = "Curve type of the motor power based on actual RPM vs max RPM")]
    public static InterpollationCurve torqueCurveType = InterpollationCurve.InverseSquare;

    /// <summary>
    /// Shapes _accelScaler (0..1) into the factor that multiplies both the shared torque and each
    /// track's RPM cap.
    /// </summary>
    [Config(Header = "Tank Tracks", Description = "Rate at which the tracks accelerate and decelerate")]
    public static InterpollationCurve accelerationCurveType = InterpollationCurve.FastIncrease;

    /// <summary>
    /// Active tracks. Inactive ones are parked in _removedTankTracks so they can return when
    /// reactivated.
    /// </summary>
    private List<CubeTankTrack> _tankTracks = new List<CubeTankTrack>();
    private List<CubeTankTrack> _removedTankTracks = new List<CubeTankTrack>();

    /// <summary>
    /// Seconds between a detected change and the recompute of the averaged values.
    /// </summary>
    private const float WHEEL_DATA_UPDATE_DELAY = 2.0f;

    /// <summary>
    /// Ids of the two modifiers whose product becomes _modifierValue.
    /// </summary>
    private const int MACHINE_SPEED_MULTIPLIER_ID = 120000;
    private const int MOVEMENT_SPEED_ID = 120002;

    private Rigidbody _rigidBody;
    private IMachineControl _input;
    private int _ownerId;

    /// <summary>
    /// Ramp position in 0..1. It moves by deltaTime/_avgAcceleration per step, so with
    /// _avgAcceleration 2 and deltaTime 0.02 it takes 100 steps to go from 0 to 1.
    /// </summary>
    private float _accelScaler;
    private float _lastInputForward;
    private float _lastInputHorizontal;
    private int _frictionUpdateIndex;
    private float _avgAcceleration = 1.0f;

    private float _mass;

    private float _avgRPMRatio;
    private float _avgMaxTorque;
    private float _brakeTorque;

    private float _forwardInput;
    private float _horizontalInput;
    /// <summary>
    /// Starting at 1 makes the first recompute happen about one second after ticking starts, even
    /// if nothing changed.
    /// </summary>
    private float _timeToWheelDataUpdate = 1.0f;
    private bool _functionalsEnabled = true;

    /// <summary>
    /// Sized to the track count on the first SetSuspensionStiffness call and reused after that.
    /// </summary>
    private float[] _distances; //cache object
    private float[] _ratiosInRange; //cache object
    private float[] _valuesInRange; //cache object

    private float _modifierValue;
    private TankTrackAudioManager _audioManager;
    private PlayerModifierContainer _modifierContainer;

    private bool _invertSteeringInReverse;

    public void InitialiseMachineTankTracks(Rigidbody machineRoot, IMachineControl input, ITicker ticker, bool isAI, PlayerModifierContainer modifierContainer, MasterVolumeController volumeController, CubeTankTrack[] tracks)
    {
        // With no tracks nothing is registered, so neither tick ever runs.
        if (tracks.Length == 0)
            return;

        _input = input;
        _rigidBody = machineRoot;
        _tankTracks.AddRange(tracks);

        ticker.Add(this);
        ticker.AddPhysical(this);

        // This first call allocates the suspension arrays for the current track count.
        SetSuspensionStiffness();

        // Reverse steering inversion comes from the player's controls setting and is never applied
        // to AI.
        _invertSteeringInReverse = Config.Current.Controls.InvertTankTrackSteeringWhenReversing && !isAI;

        _modifierContainer = modifierContainer;
        // AI machines get the base audio manager, while player machines get the local variant,
        // which can be volume controlled.
        if (isAI)
        {
            _audioManager = new TankTrackAudioManager(_rigidBody, tracks);
        }
        else
        {
            _audioManager = new TankTrackAudioManagerLocal(_rigidBody, tracks);

            if (volumeController != null)
                ((TankTrackAudioManagerLocal)_audioManager).InitiateVolumeControl(volumeController);
        }
    }

    public void SetOwner(int ownerPlayerId, int machineId)
    {
        // Reset to 1 before any modifier callback replaces it with the product of both modifiers.
        _modifierValue = 1.0f;
        _ownerId = ownerPlayerId;
        _modifierContainer.AddListener(ownerPlayerId, MACHINE_SPEED_MULTIPLIER_ID, OnSpeedModifiersChanged, false); // Overall movement speed, like game setting modifier etc
        _modifierContainer.AddListener(ownerPlayerId, MOVEMENT_SPEED_ID, OnSpeedModifiersChanged, false);
    }

    void OnSpeedModifiersChanged(int modifierId, float value)
    {
        // Whichever modifier changed is multiplied by the stored value of the other one, e.g. a
        // speed multiplier of 1.5 and a movement speed of 0.8 give 1.2.
        switch (modifierId)
        {
            case MACHINE_SPEED_MULTIPLIER_ID:
                _modifierValue = value * _modifierContainer.GetModifierValue(_ownerId, MOVEMENT_SPEED_ID);
                break;
            case MOVEMENT_SPEED_ID:
                _modifierValue = value * _modifierContainer.GetModifierValue(_ownerId, MACHINE_SPEED_MULTIPLIER_ID);
                break;
        }
    }

    public void AlignmentRectifierStarted()
    {
        // Zeroing the input removes drive torque and lets the acceleration ramp fall. Input stays
        // unread until AlignmentRectifierEnded.
        _functionalsEnabled = false;
        _forwardInput = 0.0f;
        _horizontalInput = 0.0f;
    }

    public void AlignmentRectifierEnded()
    {
        _functionalsEnabled = true;
    }

    #region Ticks
    public void Tick(float deltaTime)
    {
        // Skipped while the rigidbody is destroyed or its object is inactive.
        if (_rigidBody == null || !_rigidBody.gameObject.activeInHierarchy)
            return;

        if (_functionalsEnabled)
            ReadInput();

        _audioManager.Tick(deltaTime);
    }

    public void PhysicsTick(float deltaTime)
    {
        if (_rigidBody == null || !_rigidBody.gameObject.activeInHierarchy)
            return;

        // Order matters here: track RPMs and _avgRPMRatio must be fresh before the torque is
        // computed, and the friction update uses the same ratio.
        UpdateCachedValues(deltaTime);
        ApplyMotorization(deltaTime);
        PeriodicUpdate();
    }

    #endregion

    #region Input

    private void ReadInput()
    {
        // Forward input with a magnitude of 0.1 or less, and horizontal input of 0.2 or less,
        // count as zero. Values above these pass through unchanged.
        if (Mathf.Abs(_input.forwardAxis) > 0.1f)
        {
            _forwardInput = _input.forwardAxis;
        }
        else
        {
            _forwardInput = 0.0f;
        }

        if (Mathf.Abs(_input.horizontalAxis) > 0.2f)
        {
            _horizontalInput = _input.horizontalAxis;
        }
        else
        {
            _horizontalInput = 0.0f;
        }
    }

    #endregion

    private void UpdateCachedValues(float deltaTime)
    {
        bool dataChanged = false;

        // Mass is compared after rounding, so 100.4 against 100.2 (both 100) triggers no
        // recompute.
        int roundedMass = Mathf.RoundToInt(_rigidBody.mass);
        int roundedPreviousMass = Mathf.RoundToInt(_mass);
        if (roundedMass != roundedPreviousMass)
        {
            _mass = _rigidBody.mass;
            dataChanged = true;
        }

        for (int i = _tankTracks.Count - 1; i >= 0; --i)
        {
            CubeTankTrack track = _tankTracks[i];
            // Inactive tracks are parked and flag a change. Destroyed tracks are dropped without a
            // flag. Live tracks recompute their RPM using the current speed modifier.
            if (track != null && !track.gameObject.activeSelf)
            {
                _removedTankTracks.Add(track);
                GameUtility.UnorderredListRemoveAt(_tankTracks, i);
                dataChanged = true;
            }
            else if (track == null)
            {
                GameUtility.UnorderredListRemoveAt(_tankTracks, i);
            }
            else
            {
                track.CalculateRPM(_modifierValue);
            }
        }
        // Parked tracks that are active again go back into the active list.
        for (int i = _removedTankTracks.Count - 1; i >= 0; --i)
        {
            CubeTankTrack track = _removedTankTracks[i];
            if (track != null)
            {
                if (track.gameObject.activeSelf)
                {
                    _tankTracks.Add(track);
                    GameUtility.UnorderredListRemoveAt(_removedTankTracks, i);
                    dataChanged = true;
                }
            }
        }

        // A change only starts the timer when no countdown is pending, so further changes inside
        // the window do not extend it.
        if (dataChanged && _timeToWheelDataUpdate <= 0.0f)
            _timeToWheelDataUpdate = WHEEL_DATA_UPDATE_DELAY;

        if (_timeToWheelDataUpdate > 0.0f)
        {
            _timeToWheelDataUpdate -= deltaTime;
            if (_timeToWheelDataUpdate <= 0.0f)
            {
                _avgMaxTorque = GetAvgMaxTorque();
                CalculateBrakeTorque();
                _avgAcceleration = GetAvgAcceleration();
                SetSuspensionStiffness();
            }
        }

        // Recomputed every step, because the track RPMs change every step.
        _avgRPMRatio = GetAvgRPMRatio();

        _lastInputForward = _forwardInput;
        _lastInputHorizontal = _horizontalInput;
    }

    private void ApplyMotorization(float deltaTime)
    {
        // The throttle limit is the forward magnitude when that exceeds 0.1. Otherwise it is 1, so
        // a pure turn gets the full RPM limit.
        float mainInputAmount = Mathf.Abs(_forwardInput);
        float accel = GetAcceleration(deltaTime);
        float torque = GetAvgTorque(); // There is only 1 "average" value common to all tracks - stops them easily spinning in opposite directions

        float totalTorque = 0.0f;
        // With no input the drive torque stays 0 and tracks receive only the brake torque.
        if (_forwardInput != 0.0f || _horizontalInput != 0.0f)
            totalTorque = torque * accel;

        for (int i = _tankTracks.Count - 1; i >= 0; --i)
        {
            CubeTankTrack track = _tankTracks[i];
            if (mainInputAmount > 0.1f)
                track.throttleMultiplier = mainInputAmount;
            else
                track.throttleMultiplier = 1.0f;

            float brakeTorque = _brakeTorque;
            float finalTorque = totalTorque;

            float turnRatio = GetTurningScalar(track); //Tank style turning - opposite motor directions
            finalTorque *= turnRatio;

            // The cap is maxRPM × throttle × modifier × accel, e.g. 300 × 0.5 × 1 × 0.8 = 120. A
            // track spinning at 130 gets no drive torque this step.
            bool capRpm = Mathf.Abs(track.rpm) > track.maxRPM * track.throttleMultiplier * _modifierValue * accel;
            if (capRpm)
                finalTorque = 0.0f;

            track.SetTorque(finalTorque, brakeTorque);
            track.UpdateLoad();
            track.UpdateGrounded();
        }
    }

    private float GetTurningScalar(CubeTankTrack track)
    {
        float forwardInput = _forwardInput;
        float horizontalInput = _horizontalInput;

        // When reversing with inversion enabled, the horizontal sign flips before the side is
        // chosen.
        if (forwardInput < 0.0f && _invertSteeringInReverse)
            horizontalInput = -horizontalInput;
        horizontalInput = Mathf.Clamp(horizontalInput, -1.0f, 1.0f);

        float result = 0.0f;
        // Turning left with no forward input gives right-side tracks +1 and left-side tracks -1,
        // which spins the machine on the spot. With forward input, the left side uses
        // clutchTurnScalar instead.
        if (horizontalInput < 0.0f)
        {
            //TURN LEFT
            result = track.machineSide != CubeTankTrack.MachineSide.left ? //if turning left - all tracks on the right side go forward
                1.0f : //Positive
                _forwardInput != 0.0f ? track.clutchTurnScalar : -1.0f; //if there is forward input, then slow up the left side, if there isnt any forward input - stay stationary
        }
        else if (horizontalInput > 0.0f)
        {
            //TURN RIGHT
            result = track.machineSide != CubeTankTrack.MachineSide.right ? //if turning right - all tracks on the left side go forward
                1.0f : //Positive
                _forwardInput != 0.0f ? track.clutchTurnScalar : -1.0f; //if there is forward input, then slow up the right side, if there isnt any forward input - stay stationary
        }
        else if (forwardInput != 0.0f)
        {
            result = 1.0f;
        }
        // In reverse the whole result is negated, including the turn signs.
        if (forwardInput < 0.0f)
        {
            result = -result;
        }

        // The sign is negated for tracks whose local up axis points partly along the machine's
        // right axis, so the torque sign follows the track's orientation.
        if (Vector3.Dot(_rigidBody.transform.right, track.transform.up) > 0.0f)
            result = -result;

        return result;
    }

    private float GetAvgRPMRatio()
    {
        // Returns 0 for an empty list rather than dividing by zero.
        if (_tankTracks.Count == 0)
            return 0.0f;

        float value = 0.0f;

        for (int i = _tankTracks.Count - 1; i >= 0; --i)
        {
            value += _tankTracks[i].rpmRatio;
        }
        value = value / _tankTracks.Count;

        return value;
    }

    /// <summary>
    /// This method, CalculateBrakeTorque and GetAvgAcceleration each average one track property and
    /// yield 0 when there are no tracks.
    /// </summary>
    private float GetAvgMaxTorque()
    {
        float maxTorque = 0.0f;
        int count = 0;
        for (int i = _tankTracks.Count - 1; i >= 0; --i)
        {
            maxTorque += _tankTracks[i].maxTorque;
            ++count;
        }
        if (count > 0)
            maxTorque /= count;
        return maxTorque;
    }

    private float GetAvgTorque()
    {
        float forceCurve = InterpollationCurves.GetCurve(_avgRPMRatio, 1.0f, torqueCurveType);
        return _avgMaxTorque * forceCurve;
    }

    private void CalculateBrakeTorque()
    {
        _brakeTorque = 0.0f;
        int count = 0;
        for (int i = _tankTracks.Count - 1; i >= 0; --i)
        {
            CubeTankTrack track = _tankTracks[i];
            _brakeTorque += track.motorizedBrakeTorque;
            ++count;
        }
        if (count > 0)
            _brakeTorque /= count;
    }

    private float GetAvgAcceleration()
    {
        float accel = 0.0f;
        int count = 0;
        for (int i = _tankTracks.Count - 1; i >= 0; --i)
        {
            accel += _tankTracks[i].acceleration;
            ++count;
        }
        if (count > 0)
            accel /= count;
        return accel;
    }

    private float GetAcceleration(float deltaTime)
    {
        // The ramp falls when there is no input, and rises while either axis equals its last
        // recorded value.
        if (_forwardInput == 0.0f && _horizontalInput == 0.0f) //slow down
        {
            _accelScaler = Mathf.Clamp01(_accelScaler - deltaTime / _avgAcceleration);
        }
        else if (_lastInputForward == _forwardInput || _lastInputHorizontal == _horizontalInput) //speed up - use avg because individual track acceleration prevents tight turns
        {
            _accelScaler = Mathf.Clamp01(_accelScaler + deltaTime / _avgAcceleration);
        }
        
        return InterpollationCurves.GetCurve(_accelScaler, 1.0f, accelerationCurveType);
    }

    private void PeriodicUpdate()
    {
        //periodically update these values
        if (_tankTracks.Count == 0)
            return;

        // Round-robin through the tracks, one per physics step: with 4 tracks, each one's friction
        // updates every 4th step.
        _frictionUpdateIndex++;
        if (_frictionUpdateIndex >= _tankTracks.Count)
            _frictionUpdateIndex = 0;

        CubeTankTrack track = _tankTracks[_frictionUpdateIndex];
        track.UpdateFriction(_avgRPMRatio);
    }

    #region Suspension Stiffness

    /// <summary>
    /// Set suspension stiffness on a per wheel basis, to avoid the machine tilting over when going around corners
    /// This is highly experimental :D
    /// </summary>
    private void SetSuspensionStiffness()
    {
        // The arrays are allocated once, using the track count at that moment.
        if (_distances == null)
        {
            _distances = new float[_tankTracks.Count];
            _ratiosInRange = new float[_tankTracks.Count];
            _valuesInRange = new float[_tankTracks.Count];
        }

        SetBalancedTankTrackSpecificSuspensionStiffness();
    }

    private void SetBalancedTankTrackSpecificSuspensionStiffness()
    {
        if (_tankTracks.Count == 0)
            return;

        Vector3 centerOfMass = _rigidBody.worldCenterOfMass;

        //1. Get distances
        float forwardDistance = float.MinValue;
        float backDistance = float.MaxValue;
        Vector3 forward = _rigidBody.transform.forward;
        for (int i = 0; i < _tankTracks.Count; ++i)
        {
            // Each track's offset along the machine's forward axis from the centre of mass,
            // rounded to 0.1.
            _distances[i] = (float)System.Math.Round((double)Vector3.Dot(_tankTracks[i].T.position - centerOfMass, forward), 1);
            if (_distances[i] > forwardDistance)
                forwardDistance = _distances[i];
            if (_distances[i] < backDistance)
                backDistance = _distances[i];
        }

        //2. Calculate percentages
        float range = forwardDistance - backDistance;
        // When the tracks sit within 0.1 of each other fore-aft, a range of 1 avoids dividing by a
        // near-zero spread.
        if (range < 0.1f)
            range = 1.0f;
        // Example: front at 1.0 and back at -3.0 give range 4, forwardRatio 0.25, backRatio 0.75
        // and ratioRange 0.5.
        float forwardRatio = Mathf.Abs(forwardDistance) / range;
        float backRatio = Mathf.Abs(backDistance) / range;
        float minRatio = Mathf.Min(forwardRatio, backRatio);
        float maxRatio = Mathf.Max(forwardRatio, backRatio);
        float ratioRange = maxRatio - minRatio;

        int countInRange = 0;
        float amountToReduceMinRatioInRange = 0.0f;

        for (int i = 0; i < _tankTracks.Count; ++i)
        {
            float adjustedDistance = _distances[i] - backDistance;
            // This ratio is 0 at the rearmost track and 1 at the frontmost. In the example, a
            // track at 0.0 gets 0.75.
            _ratiosInRange[i] = adjustedDistance / range;

            // In the example: 1 - (0.75 + 0.75 × 0.5) = -0.125.
            float centerValue = 1.0f - (backRatio + (_ratiosInRange[i] * ratioRange));
            // Only tracks strictly between 5% and 95% of the range count. Their average term
            // shifts backRatio.
            if (_ratiosInRange[i] > 0.05f && _ratiosInRange[i] < 0.95f)
            {
                ++countInRange;

                amountToReduceMinRatioInRange += 0.5f * centerValue * (_ratiosInRange[i]);
            }
        }

        if (countInRange > 0)
        {
            amountToReduceMinRatioInRange = amountToReduceMinRatioInRange / countInRange;
            // In the example: 0.5 × -0.125 × 0.75 = -0.046875, so backRatio becomes 0.796875.
            backRatio = backRatio - amountToReduceMinRatioInRange;
        }

        //3. Set suspension stiffness where 1,1 == (clamp at) 100%, 1,9 == (clamp at) 0%, 2,9 = (clamp at) 50%
        float totalValue = 0;
        for (int i = 0; i < _tankTracks.Count; ++i)
        {
            // This falls linearly from 1 - backRatio at the rear. In the example the rear track
            // gets 0.203, while the middle and front tracks clamp to 0.
            _valuesInRange[i] = Mathf.Clamp01(1.0f - (backRatio + (_ratiosInRange[i] * ratioRange)));
            totalValue += _valuesInRange[i];
        }

        // If the values sum below 0.1, every track is set to 1 instead.
        if (totalValue < 0.1f) //ensure machine doesnt fall over totally when all values are close to zero
        {
            for (int i = 0; i < _tankTracks.Count; ++i)
            {
                _valuesInRange[i] = 1.0f;
                ++totalValue;
            }
        }
    }

    #endregion
}
