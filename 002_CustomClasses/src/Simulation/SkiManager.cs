/*
 * Runs the locally simulated ski drive of one machine: steering angles, brake torque, friction and
 * thrust forces on its rigidbody. Initialize stores the skis and registers with the ticker. Tick
 * turns horizontal input into steer flags and moves each ski's steer angle. PhysicsTick drops
 * destroyed skis, recounts grounded skis, sets brake torque, updates drift and one ski's friction,
 * feeds audio, and then pushes thrust through each enabled ski. Owner modifiers and the overclock
 * level scale the top speed that thrust aims for, and the alignment rectifier callbacks suspend
 * steering input, drift and friction updates.
 */
using System;
using System.Collections.Generic;
using CustomClasses;
using Framework.ES;
using Framework.Tick;
using UnityEngine;
using Utility;

namespace Simulation
{
	public class SkiManager : IComponent, IAssignOwner, ITickable, IPhysicallyTickable, IAlignmentRectifierPausable, IOverclockable
	{
	    /// <summary>
	    /// Sideways speeds above 4 start lowering the drift multiplier, which never goes below 0.4.
	    /// </summary>
	    const float       DRIFT_MULT_MIN_SPEED = 4f;
	    const float       MINIMUM_DRIFT_MULT   = 0.4f;
	    /// <summary>
	    /// Scales the wheel collider rpm before it is passed to the friction curves, so 300 rpm
	    /// becomes 3.
	    /// </summary>
	    const float       RPM_SCALAR           = 0.01f;
	    /// <summary>
	    /// Keys for the owner's player modifiers; both feed the same handler, which multiplies
	    /// their values into _topSpeedModifier.
	    /// </summary>
	    const int         SKI_TOP_SPEED_MODIFIER_ID = 120000;
	    const int         OVERCLOCK_T5_MODIFIER_ID  = 120007;

		IMachineControl _input;
	    List<CubeSki> _skis = new List<CubeSki>();
	    bool                         _functionalsEnabled = true;
		/// <summary>
		/// Holds a scale for thrust that is recomputed from the number of grounded skis whenever
		/// that number changes.
		/// </summary>
		DiminishingReturnsScalar thrustDiminishingReturns = new DiminishingReturnsScalar();
		float                      _spinUpMult               = 1;
		float                      _topSpeedOverclockMultiplier = 1;
	    int                          _ownerId;
	    Rigidbody                    _rigidBody;
	    /// <summary>
	    /// Smoothed factor that lowers sideways friction while the machine slides sideways fast; 1
	    /// means no reduction.
	    /// </summary>
	    float                        _driftMultiplier = 1;
	    bool                         steerRight;
	    bool                         steerLeft;
	    WheelHit                     _hit;
	    /// <summary>
	    /// Round-robin cursor into _skis, so each physics tick refreshes the friction of just one
	    /// ski.
	    /// </summary>
	    int                          _skiFrictionUpdateIndex;
	    Transform                    _root;
	    SkiAudioManager              _audioManager;
	    PlayerModifierContainer      _modifiers;
		float                        _topSpeedModifier = 1f;
		CeilingHeightManager         _ceilingHeightManager;

		/// <summary>
		/// The ceiling manager is stored before the empty check. With no skis, nothing is
		/// registered with the ticker and _rigidBody and _modifiers stay null, so both tick methods
		/// never run and SetOwner adds no listeners.
		/// </summary>
		internal void Initialize(Rigidbody machineRoot, CeilingHeightManager ceilingHeightManager, PlayerModifierContainer modifiers, IMachineControl input, ITicker ticker, CubeSki[] skis)
	    {
			this._ceilingHeightManager = ceilingHeightManager;

	        if (skis.Length == 0)
	            return;

			// Diminishing-returns settings are only set once skis exist, since with no skis the
			// scale is never used.
			thrustDiminishingReturns.numValidItems = 8;
			thrustDiminishingReturns.numItemsMinScale = 16;
			thrustDiminishingReturns.diminishingReturnsStart = 1;
	        _skis.AddRange(skis);
			_input = input;
	        _rigidBody = machineRoot;
	        _root = machineRoot.GetComponent<Transform>();
	        // Both the frame tick and the physics tick are needed: steering runs per frame, forces
	        // and friction per physics step.
	        ticker.Add(this);
	        ticker.AddPhysical(this);
	        _audioManager = new SkiAudioManager(_rigidBody, skis);
	        _modifiers = modifiers;
	    }

		/// <summary>
		/// Thrust force for skis that can steer (maxSteerAngle above 0) versus fixed skis;
		/// ApplyThrust picks one per ski.
		/// </summary>
		const float _forceMagnitudeSteering    = 418.3f;
		const float _forceMagnitudeNonSteering = 703f;

        const float _thrusterSpinupTime = 0f;

        float _thrustStartTime;
        bool _thrustTimeStarted;

	    /// <summary>
	    /// Base speed that the thrust curve aims for before the overclock and modifier multipliers
	    /// are applied.
	    /// </summary>
	    const float _thrustMaxVelocity = 16.67f;

	    /// <summary>
	    /// Must be called after Initialize: if Initialize returned early, _modifiers is null and no
	    /// top speed listeners are added.
	    /// </summary>
	    public void SetOwner(int ownerPlayerId, int machineId)
	    {
	        _ownerId = ownerPlayerId;
	        if (_modifiers != null)
	        {
	            _modifiers.AddListener(_ownerId, SKI_TOP_SPEED_MODIFIER_ID, OnTopSpeedModifierChanged, false);
	            _modifiers.AddListener(_ownerId, OVERCLOCK_T5_MODIFIER_ID, OnTopSpeedModifierChanged, false);
	        }
	    }

	    /// <summary>
	    /// Whichever modifier changed, the stored top speed factor becomes its new value times the
	    /// current value of the other one, e.g. 1.2 times 1.1 gives 1.32. Other ids leave it
	    /// unchanged.
	    /// </summary>
	    void OnTopSpeedModifierChanged(int modifierId, float value)
	    {
	        switch (modifierId)
	        {
	            case SKI_TOP_SPEED_MODIFIER_ID:
	                _topSpeedModifier = value * _modifiers.GetModifierValue(_ownerId, OVERCLOCK_T5_MODIFIER_ID);
	                break;
	            case OVERCLOCK_T5_MODIFIER_ID:
	                _topSpeedModifier = value * _modifiers.GetModifierValue(_ownerId, SKI_TOP_SPEED_MODIFIER_ID);
	                break;
	        }
	    }

		/// <summary>
		/// Clearing both steer flags makes the next Tick calls centre every ski, since Tick stops
		/// reading input while the rectifier runs.
		/// </summary>
		public void AlignmentRectifierStarted()
		{
			_functionalsEnabled = false;

			steerRight = false;
			steerLeft = false;
		}

		public void AlignmentRectifierEnded()
		{
			_functionalsEnabled = true;
		}

		/// <summary>
		/// Replaces the overclock multiplier rather than stacking on it, and logs the resulting top
		/// speed.
		/// </summary>
		public void LevelUp(OverclockerLevelData levelData)
		{
			_topSpeedOverclockMultiplier = levelData.thrusterTopSpeed;
			Utility.Console.Log($"[{GetType()}] Skis overclocked. Top speed multiplier: {_topSpeedOverclockMultiplier:F3}, multiplied top speed: {_thrustMaxVelocity * _topSpeedOverclockMultiplier:F3} (base: {_thrustMaxVelocity})");
		}

	    public void Tick(float deltaTime)
        {
            // While the rectifier is active the flags keep the false values set in
            // AlignmentRectifierStarted.
            if (_functionalsEnabled)
            {
                steerRight = _input.horizontalAxis > 0f;
                steerLeft = _input.horizontalAxis < 0f;
            }

            // SteerMachine only needs the skis, but a null rigidbody means Initialize found no
            // skis.
            if (_rigidBody != null)
            {
                SteerMachine(deltaTime);
            }
        }

        int _groundedSkisCount;
        int _prevGroundedSkisCount;

        /// <summary>
        /// Runs only while the machine is active in the hierarchy. Torque, drift, friction and
        /// audio update every step, but thrust is skipped during simulation replay.
        /// </summary>
        public void PhysicsTick(float deltaTime)
	    {
            if (_rigidBody != null && _rigidBody.gameObject.activeInHierarchy)
            {
                // Destroyed skis are removed first so none of the steps below touch them.
                _skis.RemoveAll(s => s == null);

                // Must run before thrust so ApplyThrust uses a scale for the current grounded
                // count.
                DiminishingReturnsUpdate();

                SetTorque();
                PeriodicUpdate(deltaTime);
                _audioManager.FixedUpdate(deltaTime);

                // Returning here leaves _thrustTimeStarted and _previousInputDirection as they
                // were until normal play resumes.
                if (WorldSwitching.GetGameState() == GameState.SimulationReplay)
                {
                    return;
                }

                // Forward input alone triggers thrust. Horizontal input alone also does when skis
                // exist, since steerable skis turn it into forward thrust in ApplyThrust.
                if (_input.forwardAxis != 0 || (_input.horizontalAxis != 0 && _skis.Count != 0))
                {
                    float inputDirection = Math.Sign(_input.forwardAxis);
                    // A change in forward input sign (forward, none, reverse) restarts the thrust
                    // timer below.
                    if (inputDirection != _previousInputDirection)
                    {
                        _previousInputDirection = inputDirection;
                        _thrustTimeStarted      = false;
                    }

                    if (!_thrustTimeStarted)
                    {
                        _thrustStartTime   = TimeC.timeSinceLevelLoad;
                        _thrustTimeStarted = true;
                    }

                    // Disabled skis get neither their thrusting tick nor any force.
                    foreach (var ski in _skis)
                    {
                        if (ski.IsEnabled)
                        {
                            ski.OnThrustingTick(deltaTime);
                            ApplyThrust(ski);
                        }
                    }
                }
                else
                {
                    // Releasing all input resets the timer, so the next press records a fresh
                    // start time.
                    _thrustTimeStarted = false;
                }
            }
	    }

	    /// <summary>
	    /// Held steering rotates each active ski at twice its steerDegreesPerSec, e.g. 90 deg/s at
	    /// a 0.02 s frame moves 3.6 degrees, clamped to its max angle. With no steering, or both
	    /// flags set, each ski turns back toward zero at its plain rate.
	    /// </summary>
	    void SteerMachine(float deltaTime)
		{
			var skiCount = _skis.Count;

			// Equal flags mean no input or both at once, which falls through to centring.
			if (steerRight != steerLeft)
			{
				float direction = 0f;

				if (steerRight)
				{
					direction = 2f;
				}
				else if (steerLeft)
				{
					direction = -2f;
				}

				// With the config option on, reversing flips the steer direction so the machine
				// turns the way the stick points.
				if (_input.forwardAxis < 0 && Config.Current.Controls.InvertSkiSteeringWhenReversing)
				{
					direction *= -1f;
				}

				direction *= deltaTime;

				for (int i = 0; i < skiCount; ++i)
				{
					var ski = _skis[i];

					if (ski.gameObject.activeSelf)
					{
						var currentAngle  = ski.data.currentSteerAngle;
						var maxAngle      = ski.maxSteerAngle;
					    var rotationSpeed = direction * ski.steerDegreesPerSec;
						// Skis flagged as being at the back turn opposite to the front ones, as
						// with rear-wheel steering.
						if (ski.backOfMachine)
						{
							rotationSpeed *= -1;
						}

						// Clamping keeps each ski inside its own range of -maxAngle to maxAngle.
						ski.data.SetCurrentSteerAngle(Mathf.Clamp(currentAngle + rotationSpeed, -maxAngle, maxAngle));
					}
				}
			}
			else
			{
				// Centring moves at one times steerDegreesPerSec, half the rate of active
				// steering.
				for (int i = 0; i < skiCount; ++i)
				{
					var ski = _skis[i];

					if (ski.gameObject.activeSelf)
					{
						var currentAngle  = ski.data.currentSteerAngle;
						var rotationSpeed = deltaTime * ski.steerDegreesPerSec;
						// Within one step of zero the angle snaps to 0 instead of overshooting
						// past it.
						if (Mathf.Abs(currentAngle) > rotationSpeed)
						{
							ski.data.SetCurrentSteerAngle(currentAngle - (rotationSpeed * Mathf.Sign(currentAngle)));
						}
						else
						{
							ski.data.SetCurrentSteerAngle(0);
						}
					}
				}
			}
	    }

	    /// <summary>
	    /// Sets each active ski's brake torque from two settings: machine mass picks a point
	    /// between the ski's light and heavy torque sets, and forward speed picks a point between
	    /// the stopped and full-speed torque of that set.
	    /// </summary>
	    void SetTorque()
	    {
	        int skiCount = _skis.Count;
	        for (int i = 0; i < skiCount; i++)
	        {
	            CubeSki ski = _skis[i];
	            if (ski.gameObject.activeSelf)
	            {
	                float brakeTorqueStopped;
	                float brakeTorqueFullSpeed;
	                float maxBrakeVelocity;
	                // Masses at or beyond either bound use that set unchanged. When lightMass
	                // equals heavyMass the else branch is never reached, so the division below
	                // cannot be by zero.
	                if (_rigidBody.mass <= ski.lightMass)
	                {
	                    brakeTorqueStopped = ski.lightBrakeTorque.brakeTorqueStopped;
	                    brakeTorqueFullSpeed = ski.lightBrakeTorque.brakeTorqueFullSpeed;
	                    maxBrakeVelocity = ski.lightBrakeTorque.fullSpeed;
	                }
	                else if(_rigidBody.mass >= ski.heavyMass)
	                {
	                    brakeTorqueStopped = ski.heavyBrakeTorque.brakeTorqueStopped;
	                    brakeTorqueFullSpeed = ski.heavyBrakeTorque.brakeTorqueFullSpeed;
	                    maxBrakeVelocity = ski.heavyBrakeTorque.fullSpeed;
	                }
	                else
	                {
	                    // Linear blend factor, e.g. lightMass 100, heavyMass 300 and mass 200 give
	                    // t = 0.5, halfway between the two sets.
	                    float t = (_rigidBody.mass - ski.lightMass) / (ski.heavyMass - ski.lightMass);

	                    brakeTorqueStopped = ski.lightBrakeTorque.brakeTorqueStopped + (t * (ski.heavyBrakeTorque.brakeTorqueStopped - ski.lightBrakeTorque.brakeTorqueStopped));
	                    brakeTorqueFullSpeed = ski.lightBrakeTorque.brakeTorqueFullSpeed + (t * (ski.heavyBrakeTorque.brakeTorqueFullSpeed - ski.lightBrakeTorque.brakeTorqueFullSpeed));
	                    maxBrakeVelocity = ski.lightBrakeTorque.fullSpeed + (t * (ski.heavyBrakeTorque.fullSpeed - ski.lightBrakeTorque.fullSpeed));
	                }

	                // Only the speed along the machine's forward axis counts, in either direction.
	                float velocity = Mathf.Abs(Vector3.Dot(_root.forward, _rigidBody.velocity));
	                float torque;
	                // A maxBrakeVelocity of 0 or less always takes this branch, so the division
	                // below cannot be by zero.
	                if (velocity >= maxBrakeVelocity)
	                {
	                    torque = brakeTorqueFullSpeed;
	                }
	                else
	                {
	                    float multiplier = velocity / maxBrakeVelocity;
	                    torque = brakeTorqueStopped + (multiplier * (brakeTorqueFullSpeed - brakeTorqueStopped));
	                }

	                ski.data.SetBrakeTorque(torque);
	            }
	        }
	    }

	    /// <summary>
	    /// Skipped when there are no skis, which also keeps the index into _skis valid, or while
	    /// the rectifier is active.
	    /// </summary>
	    void PeriodicUpdate(float deltaTime)
	    {
	        if (_skis.Count == 0 || !_functionalsEnabled)
	            return;
            
	        // Speed is taken in the machine's local space so x is its sideways slide.
	        Vector3 localVelocity = _root.InverseTransformDirection(_rigidBody.velocity);
            float speedX = Mathf.Abs(localVelocity.x);

            if (speedX > DRIFT_MULT_MIN_SPEED)
            {
                // E.g. a sideways speed of 6.5 gives 1 - 2.5 / 5 = 0.5, and 9 gives 0, clamped up
                // to 0.4. The value is eased toward at 12 times deltaTime.
                float driftMultiplier = 1f - (speedX - DRIFT_MULT_MIN_SPEED) / (DRIFT_MULT_MIN_SPEED + 1);
                _driftMultiplier = Mathf.Lerp(_driftMultiplier, Mathf.Clamp(driftMultiplier, MINIMUM_DRIFT_MULT, 0.95f), 12f * deltaTime);
            }
            else
            {
                // Below the threshold the multiplier eases back to 1 more slowly, at 3 times
                // deltaTime.
                _driftMultiplier = Mathf.Lerp(_driftMultiplier, 1f, 3f * deltaTime);
            }

            // Only update one ski's friction per fixed tick.
            _skiFrictionUpdateIndex++;
            // Wraps the cursor, also when removed skis have shrunk the list, e.g. with 3 skis the
            // index runs 1, 2, 0, 1.
            if (_skiFrictionUpdateIndex >= _skis.Count)
                _skiFrictionUpdateIndex = 0;
            UpdateFriction(_skis[_skiFrictionUpdateIndex]);
	    }

        /// <summary>
        /// Counts skis that are enabled and grounded, and recomputes the thrust scale only when
        /// that count differs from the last physics step.
        /// </summary>
        void DiminishingReturnsUpdate()
        {
            if (!_functionalsEnabled)
                return;

            _groundedSkisCount = 0;
            foreach (var ski in _skis)
            {
                if (ski.enabled && ski.IsGrounded)
                    ++_groundedSkisCount;
            }

            // The previous count starts at 0, so the scale is first computed once at least one ski
            // is grounded.
            if(_prevGroundedSkisCount != _groundedSkisCount)
                thrustDiminishingReturns.CalculateDiminishingReturnsScale(_groundedSkisCount);
            _prevGroundedSkisCount = _groundedSkisCount;
        }

	    /// <summary>
	    /// Leaves the ski's friction curves unchanged while it is off the ground.
	    /// </summary>
	    void UpdateFriction(CubeSki ski)
	    {
	        WheelCollider collider      = ski.wheelCollider;
	        WheelFriction wheelFriction = ski.friction;

	        if (collider.GetGroundHit(out _hit) && _hit.collider != null)
	        {
	            // Colliders without a physics material are treated as having a dynamic friction of
	            // 0.5.
	            float surfaceFriction = 0.5f;
	            if (_hit.collider.sharedMaterial != null)
	                surfaceFriction = _hit.collider.sharedMaterial.dynamicFriction;

	            float wheelRpm = collider.rpm * RPM_SCALAR;
	            collider.forwardFriction  = wheelFriction.GetForwardWheelFrictionCurve(surfaceFriction, wheelRpm);
	            // Sideways grip is lowered further by the drift multiplier and a fixed 0.8, e.g.
	            // 0.5 times 0.6 times 0.8 gives 0.24.
	            collider.sidewaysFriction = wheelFriction.GetSidewaysWheelFrictionCurve(surfaceFriction * _driftMultiplier * 0.8f, wheelRpm);
	        }
	    }
		float _previousInputDirection;

		/// <summary>
		/// Adds one ski's thrust at its position, only while it is grounded with a ground hit. The
		/// force points along the ski's steer angle and is scaled by a speed curve, the
		/// grounded-ski scale, time on the ground and the ceiling limit.
		/// </summary>
		void ApplyThrust(CubeSki ski)
		{
			WheelCollider wheel = ski.wheelCollider;
			WheelHit hit;

		    // Checking IsGrounded first skips the ground hit query for airborne skis.
		    if (!ski.IsGrounded || !wheel.GetGroundHit(out hit))
                return;

			int colliderLayer = hit.collider.gameObject.layer;

			float thrustDir;
			float forceMagnitude;
			// Skis that can steer take the larger of forward and horizontal input, signed by
			// forward input. Mathf.Sign returns 1 for 0, so turning alone pushes them forward.
			if (ski.maxSteerAngle > 0)
			{
				forceMagnitude = _forceMagnitudeSteering;

				float thrustPower = Mathf.Max(Mathf.Abs(_input.forwardAxis), Mathf.Abs(_input.horizontalAxis));
				thrustDir = Mathf.Clamp01(Mathf.Abs(thrustPower)) * Mathf.Sign(_input.forwardAxis);
			}
			else
			{
				forceMagnitude = _forceMagnitudeNonSteering;
				// Fixed skis respond to forward input only.
				thrustDir = Mathf.Clamp(_input.forwardAxis, -1f, 1f);
			}

			Transform skiTransform = ski.transform;

			// The steer angle becomes a unit direction in the ski's local space, with x negated,
			// then turned into world space.
			float   wheelSteerAngle = wheel.steerAngle * Mathf.Deg2Rad;
			Vector3 forceDir        = new Vector3(Mathf.Sin(wheelSteerAngle), 0, Mathf.Cos(wheelSteerAngle)) * thrustDir;
			forceDir.x = -forceDir.x;
			forceDir = skiTransform.TransformDirection(forceDir);

			// E.g. an overclock multiplier of 1.2 and a modifier of 1 give 16.67 * 1.2, about 20.
			float topSpeed = _thrustMaxVelocity * _topSpeedOverclockMultiplier * _topSpeedModifier;

			// Speed already in the force direction is clamped to 0 to topSpeed before going into
			// the curve, so moving against the force counts as 0.
			float multiplier = InterpollationCurves.GetCurve(Mathf.Clamp(Vector3.Dot(_rigidBody.velocity, forceDir), 0f, topSpeed), topSpeed, InterpollationCurve.SharpInverseSquare);
			// Thrust ramps up over the first 0.25 s on the ground, e.g. 0.1 s gives 0.4 of full
			// force.
			float onGroundMult = Mathf.Clamp01(ski.TimeOnGround / 0.25f);
			Vector3 thrustVector = forceDir * multiplier * thrustDiminishingReturns.diminishingReturnsValue * forceMagnitude * onGroundMult * _spinUpMult;

            Vector3 skiPos = skiTransform.position;

            // On level barrier colliders the force is cut to 0.8 and passed to the XYZ ceiling
            // limit with 1.5 times the ski's height.
            if (colliderLayer == GameLayers.LEVEL_BARRIER)
            {
                thrustVector = _ceilingHeightManager.ApplyMaxCeilingToForceXYZ(thrustVector * 0.8f, skiPos.y * 1.5f);
            }
            else
            {
                thrustVector = _ceilingHeightManager.ApplyMaxCeilingToForce(thrustVector, skiPos.y);
            }

            // Applying at the ski's position rather than the centre of mass lets off-centre skis
            // also turn the machine.
            _rigidBody.AddForceAtPosition(thrustVector, skiPos);


		}
	}
}
