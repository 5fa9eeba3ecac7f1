/*
 * Turns a desired move direction into AI driving input each tick. The constructor creates the
 * input wrapper and the physical-data helper and seeds the random timers. Tick then clears the
 * axes and sets them from moveDirection and the physical proportions. Next it applies timed jump,
 * reverse and rush overrides, and finally a stuck override. Stuck time comes from how far the
 * rigidbody's centre of mass moved since the previous Tick.
 */
using Svelto.DataStructures;
using UnityEngine;

internal sealed class AIMoveMachine
{
    public readonly MachineInputWrapperAI inputWrapper;
    readonly MachinePhysicalData _physicalData;
    readonly RobotClass _robotClass;
    readonly bool _doJumpInput;

    /// <summary>
    /// When true, Tick adds timed reverse and forward rushes and uses shorter jump intervals.
    /// Otherwise only occasional jumps are added.
    /// </summary>
    internal bool combatAI = false;
    float _combatJumpTimer;
    float _combatReverseTimer;
    float _combatRushForwardTimer;
    /// <summary>
    /// Negative limit the reverse timer must pass before it is reset, so a forced reverse lasts 2
    /// to 3.5 seconds.
    /// </summary>
    float _combatReverseLength = -3f;

    readonly Rigidbody _rb;
    Vector3 _oldPos;
    float _stuckTime;
    bool _reverseIfStuck;

    /// <summary>
    /// Tick reads only the sign of z and the sign or zeroness of x.
    /// </summary>
    public Vector3 moveDirection { private get; set; }
    public float distanceToMachineFront { get { return _physicalData.distanceToMachineFront; } }
    public float speed { get { return _physicalData.Speed(); } }
    public Vector3 machineSize { get { return _physicalData.machineSize; } }

    internal AIMoveMachine(GameObject aiObject, InstantiatedCube drivingSeat, FasterList<Transform> allCubes, float maxSpeed, float maxTurningSpeed, RobotClass robotClass)
    {
        inputWrapper = aiObject.AddComponent<MachineInputWrapperAI>();
        _rb = aiObject.GetComponent<Rigidbody>();
        _robotClass = robotClass;

        // Must come after _robotClass is assigned, because DoJumpInput reads it.
        _doJumpInput = DoJumpInput();

        _physicalData = new MachinePhysicalData(aiObject, drivingSeat, allCubes, maxSpeed, maxTurningSpeed);

        _combatJumpTimer = UnityEngine.Random.Range(1f, 4f);
        _combatReverseTimer = UnityEngine.Random.Range(1f, 3f);

        _oldPos = _rb.worldCenterOfMass;
    }

    public void Tick(float deltaTime)
    {
        // The threshold is per tick, so progress depends on frame time. Movement under 0.1 units
        // counts as standing still.
        float distance = Vector3.Distance(_oldPos, _rb.worldCenterOfMass);
        if (distance < 0.1f)
        {
            _stuckTime += deltaTime;
        }
        else
        {
            // Stuck time drains twice as fast as it builds. Above 4 it drains a further (8 +
            // distance * 0.001) * deltaTime, so escaping a long stall resets it quickly.
            _stuckTime -= deltaTime * 2;
            if (_stuckTime > 4)
            {
                _stuckTime -= deltaTime * (8 + distance * 0.001f);
            }
            // Below 5.2 the stuck override is about to stop, so the next stall starts by driving
            // forward again.
            if (_stuckTime < 3.2f + 2)
            {
                _reverseIfStuck = false;
            }
            if (_stuckTime < 0)
            {
                _stuckTime = 0;
            }
        }

        inputWrapper.forwardAxis = 0;
        inputWrapper.horizontalAxis = 0;

        float speed = _physicalData.Speed();
        float angleProportion = _physicalData.SpeedProportion();
        float driftProportion = _physicalData.SteerProportion();
        float stabilityProportion = _physicalData.StabilityProportion();

        // Steer toward x only while drift is below 1 - angleProportion; otherwise brake with full
        // reverse.
        if (moveDirection.x != 0)
        {
            if (driftProportion < 1.0f - angleProportion)
                inputWrapper.horizontalAxis = (1 * Mathf.Sign(moveDirection.x));
            else
                inputWrapper.forwardAxis = -1;
        }

        if (inputWrapper.forwardAxis == 0)
        {
            if (moveDirection.z < 0)
                inputWrapper.forwardAxis = -1;
            else if (moveDirection.z > 0)
            {
                // Drive forward when going straight, when drift is negligible, or when angle times
                // stability is below drift.
                if (moveDirection.x == 0 || driftProportion < 0.001f || angleProportion * stabilityProportion < driftProportion)
                    inputWrapper.forwardAxis = 1;
            }
        }

        //reverse input when turning if we are rotating backwards, so that we rotate the correct way
        if (speed < 0 && inputWrapper.forwardAxis < 0)
            inputWrapper.horizontalAxis *= -1;

        bool reverseForcial = false;
        bool forwardForcial = false;
        // NanoHover machines skip this block, so moveUpwards is never written for them.
        if (_doJumpInput)
        {
            if (combatAI)
            {
                _combatJumpTimer -= deltaTime;
                _combatReverseTimer -= deltaTime;
                _combatRushForwardTimer -= deltaTime;

                // Jump is held for 0.5 seconds once the timer goes negative, then rescheduled 4 to
                // 8 seconds out.
                if (_combatJumpTimer < 0)
                {
                    inputWrapper.moveUpwards = true;

                    if (_combatJumpTimer < -0.5f)
                    {
                        _combatJumpTimer = UnityEngine.Random.Range(4f, 8f);
                    }
                }
                else
                {
                    inputWrapper.moveUpwards = false;
                }

                // NanoBeam classes never get forced reverses.
                if (RobotClassUtility.GetWeaponCategory(_robotClass) != WeaponCategory.NanoBeam && _combatReverseTimer < 0)
                {
                    reverseForcial = true;

                    if (_combatReverseTimer < _combatReverseLength)
                    {
                        _combatReverseTimer = UnityEngine.Random.Range(4f, 6f);
                        _combatReverseLength = UnityEngine.Random.Range(-3.5f, -2f);
                    }
                }

                // The rush timer starts at 0, so a 5-second forward rush begins on the first
                // combat tick and then repeats every 6 to 20 seconds.
                if (_combatRushForwardTimer < 0)
                {
                    forwardForcial = true;

                    if (_combatRushForwardTimer < -5f)
                    {
                        _combatRushForwardTimer = UnityEngine.Random.Range(6f, 20f);
                    }
                }
            }
            else
            {
                _combatJumpTimer -= deltaTime;
                if (_combatJumpTimer < 0)
                {
                    inputWrapper.moveUpwards = true;

                    // Outside combat the jump lasts 0.4 seconds and recurs every 8 to 25 seconds.
                    if (_combatJumpTimer < -0.4f)
                    {
                        _combatJumpTimer = UnityEngine.Random.Range(8f, 25f);
                    }
                }
                else
                {
                    inputWrapper.moveUpwards = false;
                }
            }
        }

        // A forward rush overrides a simultaneous forced reverse.
        if (reverseForcial && !forwardForcial)
        {
            inputWrapper.forwardAxis = -1;
            inputWrapper.horizontalAxis *= -1;
        }
        else if (forwardForcial)
        {
            inputWrapper.forwardAxis = 1;
        }

        if (_stuckTime > 10)
        {
            // Alternates every 5 seconds, starting with reverse. For example, 12 gives
            // floor(0.4)+2 = 2, even, so reverse; 15 gives 3, forward; 20 gives 4, reverse.
            int trueStuckTime = Mathf.FloorToInt((_stuckTime - 10f) / 5f) + 2;

            _reverseIfStuck = trueStuckTime % 2 == 0;
        }

        // From 5 to 10 seconds the flag keeps its last value, false at first, so the machine
        // drives forward. This override wins over everything set above.
        if (_stuckTime > 5)
        {
            if (_reverseIfStuck)
            {
                inputWrapper.forwardAxis = -1;
                inputWrapper.horizontalAxis *= -1;
            }
            else
            {
                inputWrapper.forwardAxis = 1;
            }
        }

        // Saved last so the next Tick measures one tick's displacement.
        _oldPos = _rb.worldCenterOfMass;
    }

    bool DoJumpInput()
    {
        return _robotClass != RobotClass.NanoHover;
    }
}
