/*
 * Runs the local player's weapon zoom. The secondary fire axis decides between zoomed and
 * unzoomed, and each real change hides the player's own robot renderers and widgets, sets every
 * cached camera's field of view, raises the LOD bias, adjusts robot cull distance and raises
 * OnZoomModeChange. Robot-built events collect renderers, cameras and one weapon manager per
 * rigidbody, and machine switches pick the manager whose zoom FoV and allowZoom apply. During
 * fixed-camera replay playback, LateTick applies the recorded zoom instead of input. While
 * recording, a nested helper writes zoom changes as time-throttled replay events.
 */
using System;
using System.Collections.Generic;
using CustomClasses.ReplaySystem;
using CustomClasses.ReplaySystem.Events;
using CustomClasses.Simulation.RobotSwitching;
using Framework.ES;
using Framework.Tick;
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
    internal class ZoomMode :
        IWaitForFrameworkDestruction,
        IComponent,
        IInitialize,
        IHandleCharacterInput,
        IInputComponent,
        ILateTickable
    {
        /// <summary>
        /// Captures the starting LOD bias, which SetCameraFoV scales and OnFrameworkDestroyed
        /// restores, then subscribes to build, spawn and switch events. The toggle setting is read
        /// once here, and the recording helper exists only if recording is already active at this
        /// moment.
        /// </summary>
        public void OnDependenciesInjected()
        {
            this._initialLodBias = QualitySettings.lodBias;
            this.playerMachineBuilt.OnPlayerRobotBuilt += this.FindMonoBehaviours;
            this.spawnDispatcher.onSpawnedIn += this.OnRespawnedIn;
            this.spawnDispatcher.onRespawnedIn += this.OnRespawnedIn;
            this.switchDispatcher.beforeLocalSwitchMachine += this.BeforeLocalMachineSwitched;
            this.switchDispatcher.onLocalSwitchMachine += this.OnLocalMachineSwitched;
            this.sqrDrawDistanceScale = 1f;
            this._toggleZoom = this.mouseSettings.IsToggleZoom();
            if (this.replayRecorder.IsRecording)
            {
                this._recordingHelper = new ReplayRecorderHelper(this.replayRecorder);
            }
        }

        /// <summary>
        /// First spawn and respawn both stamp the frame for the local player only;
        /// HandleCharacterInput uses it to block zoom right after spawning.
        /// </summary>
        private void OnRespawnedIn(SpawnInParamaters data)
        {
            if (data.playerId == this.teamsContainer.localPlayerId)
            {
                this._spawnFrame = TimeC.framesSinceSceneStart;
            }
        }

        /// <summary>
        /// Clears zoom before the switch so the outgoing robot is made visible again and the
        /// cameras reset while its state still applies.
        /// </summary>
        private void BeforeLocalMachineSwitched(int playerId, int machine)
        {
            if (this.zoomed)
            {
                this.SetZoom(ZoomType.NoZoom);
            }
        }

        /// <summary>
        /// Selects the weapon manager registered for the rigidbody of the machine switched to.
        /// </summary>
        private void OnLocalMachineSwitched(int playerId, int machine)
        {
            Rigidbody rigidBodyData = this.rbDataContainer.GetRigidBodyData(TargetType.Player, playerId, machine);
            this.UpdateManager(rigidBodyData);
        }

        /// <summary>
        /// Restores the LOD bias captured at injection and detaches the build listener and the
        /// current manager's weapons-destroyed handler.
        /// </summary>
        public void OnFrameworkDestroyed()
        {
            QualitySettings.lodBias = this._initialLodBias;
            if (this.playerMachineBuilt != null)
            {
                this.playerMachineBuilt.OnPlayerRobotBuilt -= this.FindMonoBehaviours;
            }
            if (this._fireTimingManager != null)
            {
                this._fireTimingManager.OnAllWeaponsDestroyed -= this.PlayerWeaponsDestroyed;
            }
        }

        // "This function is the one that deals with actually checking a player has pressed 'zoom' or not."
        public void HandleCharacterInput(InputCharacterData data)
        {
            if (!this._isMachineBuilt)
            {
                return;
            }
            if (this.replayPlayer.IsPlaying && !this.replayPlayer.CameraData.free)
            {
                return;
            }
            // Zoom needs both the input and more than four frames since spawn: spawned at frame
            // 100, the first frame allowed is 105. With _spawnFrame still -1, the test is 3 <
            // current frame.
            bool flag = this.DoWeWantToZoom(data[CharacterInputAxis.FIRE_2]) && this._spawnFrame + 4 < TimeC.framesSinceSceneStart;
            ZoomType type;
            if (flag)
            {
                // Even when wanted, zoom is refused while the current weapons do not allow it, and
                // this forces NoZoom.
                if (this._canZoom)
                {
                    type = ZoomType.Zoomed;
                }
                else
                {
                    type = ZoomType.NoZoom;
                }
            }
            else
            {
                type = ZoomType.NoZoom;
            }
            this.SetZoom(type);
        }

        /// <summary>
        /// With a fixed replay camera the recorded zoom type overrides input every frame, and
        /// HandleCharacterInput returns early in that case; otherwise any pending change gets a
        /// chance to be recorded.
        /// </summary>
        public void LateTick(float deltaSec)
        {
            if (this.replayPlayer.IsPlaying && !this.replayPlayer.CameraData.free)
            {
                this.SetZoom(this.replayPlayer.CameraData.zoomType);
                return;
            }
            if (this._recordingHelper != null)
            {
                this._recordingHelper.TryRecord();
            }
        }

        /// <summary>
        /// Does nothing on an unchanged state, so the visibility, FoV, cull and event work runs
        /// only on transitions. SetCameraFoV must run before the event because it computes the
        /// _zoomAmount passed to listeners.
        /// </summary>
        private void SetZoom(ZoomType newZoom)
        {
            if (newZoom == this._zoom)
            {
                return;
            }
            this._zoom = newZoom;
            this.SetPlayerVisibility();
            this.SetCameraFoV();
            this.UpdateRobotCullDistance();
            this.OnZoomModeChange(this._zoom, this._zoomAmount);
            if (this._recordingHelper != null)
            {
                this._recordingHelper.SetZoom(newZoom);
            }
        }

        /// <summary>
        /// For a machine with no registered manager, _fireTimingManager becomes null while the
        /// zoomed FoV and _canZoom keep their previous values.
        /// </summary>
        private void UpdateManager(Rigidbody rb)
        {
            if (this._allFireTimingManagers.ContainsKey(rb))
            {
                this._fireTimingManager = this._allFireTimingManagers[rb];
                this.SetZoomFov(this._fireTimingManager);
                this.UpdateCanZoom();
                return;
            }
            this._fireTimingManager = null;
        }

        /// <summary>
        /// In hold mode the result is simply whether the axis is above zero. In toggle mode, a
        /// press edge flips the current state and anything else keeps it. For example, from
        /// unzoomed: press gives Zoomed, holding keeps Zoomed, release keeps Zoomed, and the next
        /// press gives NoZoom.
        /// </summary>
        private bool DoWeWantToZoom(float zoomInput)
        {
            bool flag = zoomInput > 0f;
            if (this._toggleZoom)
            {
                flag = ((!this._lastInput && flag) ? (this._zoom == ZoomType.NoZoom) : (this._zoom == ZoomType.Zoomed));
            }
            this._lastInput = (zoomInput > 0f);
            return flag;
        }

        /// <summary>
        /// Hides the player's own robot while zoomed. Entries Unity has destroyed compare equal to
        /// null and are removed, and the decremented index re-checks whatever now occupies that
        /// slot.
        /// </summary>
        private void SetPlayerVisibility()
        {
            bool enabled = !this.zoomed;
            for (int i = 0; i < this._playerRobotRenderers.Count; i++)
            {
                if (this._playerRobotRenderers[i] != null)
                {
                    this._playerRobotRenderers[i].enabled = enabled;
                }
                else
                {
                    GameUtility.UnorderredListRemoveAt<Renderer>(this._playerRobotRenderers, i--);
                }
            }
            for (int j = 0; j < this._playerRobotWidgets.Count; j++)
            {
                if (this._playerRobotWidgets[j] != null)
                {
                    this._playerRobotWidgets[j].enabled = enabled;
                }
                else
                {
                    GameUtility.UnorderredListRemoveAt<UIWidget>(this._playerRobotWidgets, j--);
                }
            }
        }

        /// <summary>
        /// Worked example with default 60 and zoomed 30: _zoomAmount is 2, sqrDrawDistanceScale is
        /// 4, and the LOD bias becomes initial × (1 + |1 − 2|), twice the initial value. That is
        /// also the cap, so narrower FoVs raise it no further. Unzoomed gives a factor of 1 and the
        /// original bias.
        /// </summary>
        private void SetCameraFoV()
        {
            float num = this._defaultFoV;
            if (this.zoomed)
            {
                num = this._zoomedFoV;
            }
            for (int i = 0; i < this._cameras.Length; i++)
            {
                this._cameras[i].fieldOfView = num;
            }
            this._zoomAmount = this._defaultFoV / num;
            this.sqrDrawDistanceScale = this._zoomAmount;
            this.sqrDrawDistanceScale *= this.sqrDrawDistanceScale;
            float num2 = this._initialLodBias * (1f + Mathf.Abs(1f - this._defaultFoV / num));
            if (num2 > this._initialLodBias * 2f)
            {
                num2 = this._initialLodBias * 2f;
            }
            QualitySettings.lodBias = num2;
        }

        /// <summary>
        /// Every zoom type other than NoZoom pushes robot cull distance out to the far clip
        /// distance; unzooming resets it.
        /// </summary>
        private void UpdateRobotCullDistance()
        {
            if (this._zoom != ZoomType.NoZoom)
            {
                this._robotCullDistanceModifier.SetRobotCullDistanceToFarClipDistance();
                return;
            }
            this._robotCullDistanceModifier.ResetRobotCullDistance();
        }

        /// <summary>
        /// Called for each built robot, and renderers and widgets accumulate across calls. The
        /// first manager found becomes current, but its zoom FoV applies only when the machine is
        /// primary. _canZoom stays false until OnFirstWeaponAdded calls UpdateCanZoom.
        /// Dictionary.Add throws if the same rigidbody is registered twice.
        /// </summary>
        private void FindMonoBehaviours(GameObject machineBoard, MachineInfo machineInfo, bool primaryMachine)
        {
            this._isMachineBuilt = true;
            this.EnsureWeHaveCameras();
            this._playerRobotRenderers.AddRange(machineBoard.GetComponentsInChildren<Renderer>(true));
            this._playerRobotWidgets.AddRange(machineBoard.GetComponentsInChildren<UIWidget>(true));
            this._canZoom = false;
            Rigidbody rigidbodyComponent = machineBoard.GetComponentInChildren<Rigidbody>();
            FireTimingMonoBehaviour componentInChildren = rigidbodyComponent.GetComponent<FireTimingMonoBehaviour>();
            if (componentInChildren != null)
            {
                if (this._fireTimingManager == null)
                {
                    this._fireTimingManager = componentInChildren.weaponManager;
                    if (primaryMachine)
                    {
                        this.SetZoomFov(this._fireTimingManager);
                    }
                }
                componentInChildren.weaponManager.OnAllWeaponsDestroyed += this.PlayerWeaponsDestroyed;
                componentInChildren.weaponManager.OnFirstWeaponAdded += this.UpdateCanZoom;
                this._allFireTimingManagers.Add(rigidbodyComponent, componentInChildren.weaponManager);
            }
        }

        /// <summary>
        /// Reads the current manager's flag whichever manager fired OnFirstWeaponAdded, so a
        /// current manager must already be set.
        /// </summary>
        private void UpdateCanZoom()
        {
            this._canZoom = this._fireTimingManager.allowZoom;
        }

        /// <summary>
        /// Without a manager the zoomed FoV equals the default, so zooming leaves the view
        /// unchanged.
        /// </summary>
        private void SetZoomFov(IWeaponManager fireTimingManager)
        {
            this._zoomedFoV = ((fireTimingManager != null) ? fireTimingManager.zoomFov : this._defaultFoV);
        }

        /// <summary>
        /// Losing all weapons disables zoom and drops any active zoom at once.
        /// </summary>
        private void PlayerWeaponsDestroyed()
        {
            this._canZoom = false;
            if (this.zoomed)
            {
                Utility.Console.Log("Stopped Zooming");
                this.SetZoom(ZoomType.NoZoom);
            }
        }

        /// <summary>
        /// Cameras are cached on the first robot build from Camera.main's object and its children,
        /// inactive ones included. The first camera's FoV replaces the initial 60 default.
        /// </summary>
        private void EnsureWeHaveCameras()
        {
            if (this._cameras == null)
            {
                this._cameras = Camera.main.gameObject.GetComponentsInChildren<Camera>(true);
                this._defaultFoV = this._cameras[0].fieldOfView;
            }
        }

        private float _defaultFoV = 60f;

        private float _zoomedFoV = 60f;

        private ZoomType _zoom;

        private bool _toggleZoom;

        private bool _lastInput;

        private bool _canZoom = true;

        private UnityEngine.Camera[] _cameras;

        private float _zoomAmount = 1f;

        private IWeaponManager _fireTimingManager;

        private List<Renderer> _playerRobotRenderers = new List<Renderer>();

        private List<UIWidget> _playerRobotWidgets = new List<UIWidget>();

        private bool _isMachineBuilt;

        private float _initialLodBias;

        private RobotCullDistanceModifier _robotCullDistanceModifier = new RobotCullDistanceModifier();

        private Dictionary<Rigidbody, IWeaponManager> _allFireTimingManagers = new Dictionary<Rigidbody, IWeaponManager>();

        private ReplayRecorderHelper _recordingHelper;

        public event Action<ZoomType, float> OnZoomModeChange = delegate (ZoomType a, float b)
        {
        };

        [Inject(true)]
        public PlayerMachineInfo playerMachine { private get; set; }

        [Inject(true)]
        public PlayerMachineBuiltListener playerMachineBuilt { private get; set; }

        [Inject(true)]
        public MachineSpawnDispatcher spawnDispatcher { private get; set; }

        [Inject(true)]
        public MouseSettings mouseSettings { private get; set; }

        [Inject(true)]
        public RigidbodyDataContainer rbDataContainer { private get; set; }

        [Inject(true)]
        public PlayerTeamsContainer teamsContainer { private get; set; }

        [Inject(true)]
        public MachineSwitchDispatcher switchDispatcher { private get; set; }

        [Inject(true)]
        public IReplayRecorder replayRecorder { private get; set; }

        [Inject(true)]
        public IReplayPlayer replayPlayer { private get; set; }

        /// <summary>
        /// Square of the zoom ratio, meant for comparison with squared distances; it is 1 when
        /// unzoomed.
        /// </summary>
        public float sqrDrawDistanceScale { get; private set; }

        public bool zoomed
        {
            get
            {
                return this._zoom != ZoomType.NoZoom;
            }
        }

        private int _spawnFrame = -1;

        /// <summary>
        /// Throttles zoom events into the replay. SetZoom only stores the latest wanted state, and
        /// TryRecord, called every LateTick, writes it once more than 0.225 s of level time have
        /// passed since the last write. Rapid toggles collapse into their final state, and a change
        /// reverted before it is written records nothing. Because _lastChangeTime starts at 0, no
        /// change is written in the first 0.225 s after level load.
        /// </summary>
        protected class ReplayRecorderHelper
        {
            private const float RECORDING_RATE = 0.225f;

            private CustomClasses.ReplaySystem.IReplayRecorder _recorder;

            // Local Time
            private float _lastChangeTime;

            private ZoomType _awaitingToRecord;

            private ZoomType _lastRecordedZoom;

            public ReplayRecorderHelper(CustomClasses.ReplaySystem.IReplayRecorder recorder)
            {
                Utility.Console.Log("ZoomMode.ReplayRecorderHelper constructed");
                this._recorder = recorder;
            }

            public void SetZoom(ZoomType newZoom)
            {
                this._awaitingToRecord = newZoom;
            }

            public void TryRecord()
            {
                // If we haven't changed the zoom, don't record
                if (this._lastRecordedZoom == this._awaitingToRecord)
                {
                    return;
                }

                float deltaTime = Time.timeSinceLevelLoad - this._lastChangeTime;

                // Only record a change if enough time has passed
                if (deltaTime > RECORDING_RATE)
                {
                    this._lastRecordedZoom = this._awaitingToRecord;
                    this._lastChangeTime = Time.timeSinceLevelLoad;
                    this._recorder.RecordEvent(new ZoomEvent(this._awaitingToRecord), -1);
                }
            }
        }
    }
}
