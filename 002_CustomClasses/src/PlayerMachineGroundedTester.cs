/*
 * Reports whether the local player's current machine is on the ground. It raycasts at most once
 * per physics tick and returns the cached result for further calls in the same tick. The rigidbody
 * lookup key comes from the local primary machine spawning in and from local machine switches;
 * until one of these arrives, the answer is false. PhysicsTick advances the frame counter that the
 * cache compares against. A grounded start time lets callers require the machine to have stayed
 * grounded for a minimum duration.
 */
using Framework;
using Framework.Tick;
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;
using static CustomClasses.Simulation.RobotSwitching.MachineSwitchDispatcher;

internal class PlayerMachineGroundedTester : IPhysicallyTickable, IWaitForFrameworkInitialization
{
    [Inject(runOnHeavyThread: true)]
    private RigidbodyDataContainer _rigidbodyDataContainer { get; set; }

    [Inject(runOnHeavyThread: true)]
    private PlayerTeamsContainer _playerTeamsContainer { get; set; }

    [Inject(runOnHeavyThread: true)]
    private LivePlayersContainer _livePlayersContainer { get; set; }

    [Inject(runOnHeavyThread: true)]
    private CustomClasses.Simulation.RobotSwitching.MachineSwitchDispatcher _switchDispatcher { get; set; }

    [Inject(runOnHeavyThread: true)]
    private MachineSpawnDispatcher _spawnDispatcher { get; set; }

    /// <summary>
    /// Starts at -1 while _frame starts at 0, so the first call always raycasts.
    /// </summary>
    private int _frameLastChecked = -1;

    private bool _grounded = false;
    /// <summary>
    /// Set only when the state changes from not grounded to grounded, using
    /// TimeC.timeSinceLevelLoad.
    /// </summary>
    private float _groundedSince = 0f;
    private int _frame = 0;

    private int _currentLookup = -1;

    private int _raycastLayers;

    public void OnFrameworkInitialized()
    {
        _raycastLayers = GameLayers.INTERACTIVE_ENVIRONMENT;

        _spawnDispatcher.onSpawnedIn += OnSpawnedIn;
        _switchDispatcher.onLocalSwitchMachine += LocalMachineSwitched;
    }

    private void OnSpawnedIn(SpawnInParamaters data)
    {
        if (data.isPrimaryMachine && data.playerId == _playerTeamsContainer.localPlayerId)
        {
            _currentLookup = LookupKey.GetCombinedKeyPlayer(data.playerId, data.machineId);
        }
    }

    private void LocalMachineSwitched(int pid, int mid)
    {
        _currentLookup = LookupKey.GetCombinedKeyPlayer(pid, mid);
    }

    public bool GetPlayerMachineGrounded(float minimumTimeGrounded = 0f)
    {
        if(_currentLookup == -1) return false;

        // Return cached data if we have already checked this frame
        if (_frame == _frameLastChecked)
            return _grounded && TimeC.timeSinceLevelLoad - _groundedSince > minimumTimeGrounded;

        _frameLastChecked = _frame;

        // A dead local player reads as not grounded. Clearing _grounded makes the next grounded
        // result count as a fresh landing, which restarts _groundedSince.
        if (_livePlayersContainer.IsPlayerDead(TargetType.Player, _playerTeamsContainer.localPlayerId))
        {
            _grounded = false;
            return false;
        }

        bool wasGrounded = _grounded;

        Rigidbody rb = _rigidbodyDataContainer.GetRigidBodyDataLookupKey(_currentLookup);
        Transform t = rb.transform;

        // The ray origin sits 0.25 above the centre of mass along the machine's own up axis.
        Vector3 startingPos = rb.worldCenterOfMass + t.up * 0.25f;

        // Do raycast down to see if player it tethered to ground
        _grounded = Physics.Raycast(startingPos, Vector3.down, 6f, _raycastLayers);

        // If we are airborne or close to tethered, do a regular raycast
        if (!_grounded)
        {
            // The fallback ray runs along the machine's own down axis, 4.75 long from 0.05 higher,
            // so a tilted machine can still register ground.
            _grounded = Physics.Raycast(
                startingPos + Vector3.up * 0.05f, -t.up, 4.75f, _raycastLayers);
        }

        // Cache the time if we have become tethered
        if (_grounded && wasGrounded != _grounded)
        {
            _groundedSince = TimeC.timeSinceLevelLoad;
        }

        // Example: grounded since 10.0, now 10.3 and minimumTimeGrounded 0.5 gives false until the
        // time passes 10.5.
        return _grounded && TimeC.timeSinceLevelLoad - _groundedSince > minimumTimeGrounded;
    }

    public void PhysicsTick(float deltaSec)
    {
        _frame++;
    }
}
