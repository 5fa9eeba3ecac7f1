/*
 * Manages the CubeHAR cubes on the local player's machine and uses the highest-level one as the
 * cube that applies forces. Each Tick decides whether they are armed. With ARBlinkDataContainer
 * logic active they arm once a cooldown has passed since the last pulse; otherwise they arm after
 * the machine has been still long enough, sooner if it is tipped over. Arming and disarming play
 * or stop sounds and call Activate or Deactivate on every cube. PulseAR fires the armed cubes,
 * disarms them and raises onHARFired. Recharge audio plays on the local player's driving seat,
 * which is looked up on machine switch or lazily during Tick.
 */
using System;
using System.Collections.Generic;
using CustomClasses.Simulation.RobotSwitching;
using Fabric;
using Framework.ES;
using Framework.Tick;
using Simulation;
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;

internal sealed class HARManager : ITickable, IAlignmentRectifierPausable, IComponent, IWaitForFrameworkInitialization
{
    /// <summary>
    /// Rigidbody speed above which the machine counts as moving and the stillness timer restarts.
    /// </summary>
    private const float MOVEMENT_THRESHOLD = 0.5f;
    /// <summary>
    /// Minimum dot product between the cube's up axis and world up for the machine to count as
    /// upright; 0.5 means a tilt of less than 60 degrees.
    /// </summary>
    private const float UPRIGHT_THRESHOLD = 0.5f;
    /// <summary>
    /// Seconds the machine must stay still before arming: MIN_NOT_MOVE_TIME when upright, the
    /// shorter MIN_UPTURNED_TIME when not.
    /// </summary>
    private const float MIN_NOT_MOVE_TIME = 5f;
    private const float MIN_UPTURNED_TIME = 2f;
    
    public event Action onHARFired = delegate {};
    
    [Inject(true)] internal MachineSwitchDispatcher machineSwitch { private get; set; }
    [Inject(true)] internal DrivingSeatsContainer drivingSeatsContainer { private get; set; }
    [Inject(true)] internal PlayerTeamsContainer playerTeamsContainer { private get; set; }
    [Inject(true)] internal CameraHelper camUtil { private get; set; }
    
    /// <summary>
    /// Only this cube gets applyForces set and ApplyForces called, while every cube in _cubeHARs
    /// gets Activate, Deactivate and FireSFX.
    /// </summary>
    private CubeHAR _currentHAR;
    private List<CubeHAR> _cubeHARs = new List<CubeHAR>();
    private float _lastMoveTime;
    private bool _currentlyMoving;
    private bool _currentlyUpright;
    private bool _activated;
    /// <summary>
    /// Highest level among tracked cubes; it starts at 0, so only a level above zero can become
    /// current.
    /// </summary>
    private int _lastLevelAdded;
    private bool _justFiredLocalHAR;
    /// <summary>
    /// Time of the last pulse; the blink cooldown is measured from it, so before any pulse it is
    /// measured from a time of zero.
    /// </summary>
    private float timeLastUsed;    
    private bool _playedOverheatSound = false;
    private bool _alignmentRectifierPaused;
    private GameObject _soundEmitter;
    private int _playerMachineId;

    public void OnFrameworkInitialized()
    {
        machineSwitch.onLocalSwitchMachine += LocalMachineSwitched;
    }

    /// <summary>
    /// Stops the recharge loops on the old seat before moving the emitter to the new machine's
    /// seat, so they do not keep playing there.
    /// </summary>
    private void LocalMachineSwitched(int playerId, int machineId)
    {
        if (_soundEmitter != null)
            StopCustomBlinkRechargeAudio();
        
        _playerMachineId = machineId;
        _soundEmitter = drivingSeatsContainer.GetDrivingSeat(TargetType.Player, playerTeamsContainer.localPlayerId, _playerMachineId).gameObject;
    }

    private void StartCustomBlinkRechargeAudio()
    {
        DesignByContract.Check.Require(_soundEmitter!=null, "null _soundEmitter");
        Fabric.EventManager.Instance.PostEvent("Crystal_Loop_Damaged", EventAction.PlaySound, null, _soundEmitter);
        Fabric.EventManager.Instance.PostEvent("Crystal_Loop", EventAction.PlaySound, null, _soundEmitter);
    }

    private void StopCustomBlinkRechargeAudio()
    {
        DesignByContract.Check.Require(_soundEmitter!=null, "null _soundEmitter");
        Fabric.EventManager.Instance.PostEvent("Crystal_Loop_Damaged", EventAction.StopSound, null, _soundEmitter);
        Fabric.EventManager.Instance.PostEvent("Crystal_Loop", EventAction.StopSound, null, _soundEmitter);
        Fabric.EventManager.Instance.PostEvent("RailCannonLoopOverheatingL5", EventAction.StopSound, null, _soundEmitter);
        _playedOverheatSound = false;
    }

    public void Add(CubeHAR cubeHAR)
    {
        _cubeHARs.Add(cubeHAR);
        // Strictly greater, so a cube of the same level as the current one does not replace it.
        if (cubeHAR.level > _lastLevelAdded)
        {
            _currentHAR = cubeHAR;
            _lastLevelAdded = cubeHAR.level;
        }
        // Adding or removing a cube restarts the stillness timer, so in the movement-based mode
        // the machine must stay still for the full time again.
        _lastMoveTime = TimeC.time;
    }

    public void Remove(CubeHAR cubeHAR)
    {
        _cubeHARs.Remove(cubeHAR);
        if (_cubeHARs.Count > 0)
        {
            SetCurrentHAR();
        }
        else
        {
            // Disarm before clearing _currentHAR, because DeactivateHARS needs the current cube to
            // stop its sounds.
            DeactivateHARS();
            _currentHAR = null;
            _lastLevelAdded = 0;
            if (ARBlinkDataContainer.IsLogicActive)
            {
                if (_soundEmitter != null)
                    StopCustomBlinkRechargeAudio();
            }
        }
        _lastMoveTime = TimeC.time;
    }

    private void SetCurrentHAR()
    {
        // Rescans from zero for the highest remaining level; ties keep the earliest cube in list
        // order.
        _lastLevelAdded = 0;
        foreach (CubeHAR currentHar in _cubeHARs)
        {
            if (currentHar.level > _lastLevelAdded)
            {
                _currentHAR = currentHar;
                _lastLevelAdded = currentHar.level;
            }
        }
    }

    /// <summary>
    /// The _activated flag keeps repeated ticks from restarting sounds; it becomes true even when
    /// there is no current cube.
    /// </summary>
    private void ActivateHARS()
    {
        if (!_activated)
        {
            if (_currentHAR != null)
            {
                _currentHAR.applyForces = true;
                // Blink mode stops the recharge loops now that the pulse is ready; the other mode
                // plays a ready loop on the current cube instead.
                if (ARBlinkDataContainer.IsLogicActive)
                {
                    Fabric.EventManager.Instance.PostEvent("KUB_kube_alignment_active", EventAction.PlaySound, null, _soundEmitter);
                    if (_soundEmitter != null)
                        StopCustomBlinkRechargeAudio();
                    _playedOverheatSound = false;
                }
                else
                {
                    Fabric.EventManager.Instance.PostEvent("KUB_kube_alignment_active", EventAction.PlaySound, null, _currentHAR.gameObject);
                    Fabric.EventManager.Instance.PostEvent("KUB_kube_alignment_ready_loop", EventAction.PlaySound, null, _currentHAR.gameObject);
                }
                foreach (CubeHAR cubeHAR in _cubeHARs)
                {
                    cubeHAR.Activate();
                }
            }
            _activated = true;
        }
    }

    public void DeactivateHARS()
    {
        if (_activated)
        {
            if (_currentHAR != null)
            {
                // Audio errors are logged together with the emitter and mode state, and the cubes
                // are still deactivated below.
                try
                {
                    if (ARBlinkDataContainer.IsLogicActive)
                    {
                        // Disarming in blink mode starts the recharge loops that Tick then fades
                        // by volume and pitch.
                        if (_soundEmitter != null)
                            StartCustomBlinkRechargeAudio();
                    }
                    else
                    {
                        Fabric.EventManager.Instance.PostEvent("KUB_kube_alignment_active", EventAction.StopSound, null, _currentHAR.gameObject);
                        Fabric.EventManager.Instance.PostEvent("KUB_kube_alignment_ready_loop", EventAction.StopSound, null, _currentHAR.gameObject);
                    }
                }
                catch (System.Exception e)
                {
                    Utility.Console.LogError(new Exception($"Crash in AR audio. _soundEmitter: {_soundEmitter!=null} _currentHAR: {_currentHAR!=null} ARBlinkDataContainer.IsLogicActive: {ARBlinkDataContainer.IsLogicActive}", e));
                }
            }
            foreach (CubeHAR cubeHAR in _cubeHARs)
            {
                cubeHAR.Deactivate();
                cubeHAR.applyForces = false;
            }
            _activated = false;
        }
    }

    /// <summary>
    /// Does nothing unless armed. It records the pulse time, which starts the blink cooldown, and
    /// applies forces through the current cube only. It disarms before raising onHARFired so
    /// listeners see the disarmed state.
    /// </summary>
    public void PulseAR(bool useTime)
    {
        if (_activated)
        {
            timeLastUsed = TimeC.time;
            _currentHAR.ApplyForces(useTime);
            _justFiredLocalHAR = true;
            foreach (CubeHAR cubeHAR in _cubeHARs)
            {
                cubeHAR.FireSFX(useTime);
            }
            DeactivateHARS();
            onHARFired();
        }
    }

    public void StartCharge()
    {
        if (_activated)
        {
            _currentHAR.StartCharge();
        }
    }

    public void Tick(float deltaTime)
    {
        try
        {
            // The seat may not exist yet; a failed lookup is ignored and tried again on the next
            // tick.
            if (_soundEmitter == null)
                _soundEmitter = drivingSeatsContainer.GetDrivingSeat(TargetType.Player, playerTeamsContainer.localPlayerId, _playerMachineId).gameObject;
        }
        catch (Exception)
        {
        }
        
        if (_currentHAR != null)
        {
            if (ARBlinkDataContainer.IsLogicActive)
            {
                if (!_activated && _soundEmitter != null)
                {
                    // This is the time left in the cooldown. Example: with a 10 s cooldown, firing
                    // at t=100 and now t=104 gives 6, so the damaged loop's volume is
                    // Remap(6,0,10,1,0) = 0.4 and the other loop's is 0.6.
                    var timeSinceLastHARUse = (timeLastUsed + ARBlinkDataContainer.Data.cooldownTime) - TimeC.time;
                    Fabric.EventManager.Instance.PostEvent("Crystal_Loop_Damaged", EventAction.SetVolume, Remap(timeSinceLastHARUse, 0f, ARBlinkDataContainer.Data.cooldownTime, 1f, 0f), _soundEmitter);
                    Fabric.EventManager.Instance.PostEvent("Crystal_Loop", EventAction.SetVolume, Remap(timeSinceLastHARUse, 0f, ARBlinkDataContainer.Data.cooldownTime, 0f, 1f), _soundEmitter);
                    Fabric.EventManager.Instance.PostEvent("Crystal_Loop_Damaged", EventAction.SetPitch, Remap(timeSinceLastHARUse, 0f, ARBlinkDataContainer.Data.cooldownTime, 1f, 0.8f), _soundEmitter);
                    Fabric.EventManager.Instance.PostEvent("Crystal_Loop", EventAction.SetPitch, Remap(timeSinceLastHARUse, 0f, ARBlinkDataContainer.Data.cooldownTime, 1.2f, 0.75f), _soundEmitter);

                    // Plays the overheat cue once per cooldown when less than 3.5 s remain; with a
                    // 10 s cooldown that is after 6.5 s.
                    if (TimeC.time - timeLastUsed > (ARBlinkDataContainer.Data.cooldownTime - 3.5f) && !_playedOverheatSound)
                    {
                        Fabric.EventManager.Instance.PostEvent("RailCannonLoopOverheatingL5", EventAction.PlaySound, null, _soundEmitter);
                        _playedOverheatSound = true;
                    }
                }
                
                // While paused, the recharge audio above still updates but arming and disarming
                // are frozen.
                if (_alignmentRectifierPaused)
                    return;
                
                // Elapsed time exactly equal to the cooldown matches neither branch, so the
                // current state is kept.
                if (TimeC.time - timeLastUsed > ARBlinkDataContainer.Data.cooldownTime)
                {
                    ActivateHARS();
                }
                else if (TimeC.time - timeLastUsed < ARBlinkDataContainer.Data.cooldownTime)
                {
                    DeactivateHARS();
                }
            }
            else
            {
                if (_currentHAR.RB.velocity.magnitude > MOVEMENT_THRESHOLD)
                {
                    _lastMoveTime = TimeC.time;
                    _currentlyMoving = true;
                }
                else
                {
                    _currentlyMoving = false;
                }
                if (Vector3.Dot(_currentHAR.cacheRBT.up, Vector3.up) > UPRIGHT_THRESHOLD)
                {
                    _currentlyUpright = true;
                }
                else
                {
                    _currentlyUpright = false;
                }

                // Example: a machine lying on its side and still for 3 s arms through the second
                // branch, while an upright one needs 5 s; any motion disarms at once.
                if (TimeC.time - _lastMoveTime > MIN_NOT_MOVE_TIME && !_currentlyMoving)
                {
                    ActivateHARS();
                }
                else if (TimeC.time - _lastMoveTime > MIN_UPTURNED_TIME && !_currentlyMoving && !_currentlyUpright)
                {
                    ActivateHARS();
                }
                else
                {
                    DeactivateHARS();
                }
            }
        }
    }

    public bool GetJustFiredLocalHAR()
    {
        return _justFiredLocalHAR;
    }

    public void ResetJustFiredLocalHAR()
    {
        _justFiredLocalHAR = false;
    }
    
    /// <summary>
    /// Linear map from [low1, high1] to [low2, high2] without clamping: Remap(6, 0, 10, 1.2, 0.75)
    /// = 1.2 + 6 * (-0.45) / 10 = 0.93.
    /// </summary>
    public float Remap (float value, float low1, float high1, float low2, float high2) 
    {
        return low2 + (value - low1) * (high2 - low2) / (high1 - low1);
    }

    /// <summary>
    /// Freezes blink-mode arming until AlignmentRectifierEnded; the movement-based path ignores
    /// this flag.
    /// </summary>
    public void AlignmentRectifierStarted()
    {
        _alignmentRectifierPaused = true;
    }

    public void AlignmentRectifierEnded()
    {
        _alignmentRectifierPaused = false;
    }
}
