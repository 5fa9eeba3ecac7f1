/*
 * Handles the viewer's controls during replay playback. Each tick it reads the mouse and remapped
 * keys to toggle the camera mode, pause and change speed, and it reacts to the end of the battle
 * and the end of playback. Playback speed is applied globally through Time.timeScale and
 * Time.fixedDeltaTime, chosen by index from a fixed table in which index 0 means stopped. The
 * original fixed delta time is captured at injection and restored, along with a time scale of 1,
 * when the framework is destroyed. Once the battle or the playback ends, input stays switched off.
 */
#nullable disable warnings
using System.Collections;
using Framework.Tick;
using Simulation;
using Svelto.Command;
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;

namespace CustomClasses.ReplaySystem
{
    internal class ReplayPlayerControls : ITickable, IInitialize, IWaitForFrameworkDestruction
    {
        [Inject(true)]
        private IGameObjectFactory goFactory { get; set; }

        [Inject(true)]
        private ICommandFactory commandFactory { get; set; }

        [Inject(true)]
        private IReplayPlayer player { get; set; }

        [Inject(true)]
        private IReplayTicker ticker { get; set; }

        [Inject(true)]
        private ChatController chat { get; set; }

        [Inject(true)]
        private BattleEndReporter battleEndReporter { get; set; }

        [Inject(true)]
        private InputController inputController { get; set; }

        [Inject(true)]
        private GUIInputController guiInputController { get; set; }

        [Inject(true)]
        private NetworkTime netTime { get; set; }

        private Replay Replay => player.Replay;
        private bool _allowInput = true;

        private const float DEFAULT_SPEED = 1.0f;

        /// <summary>
        /// Index 0 stops time and doubles as the pause speed. DEFAULT_SPEED sits at index 4, and
        /// speed-up or slow-down moves one entry at a time.
        /// </summary>
        private readonly float[] _playbackSpeeds =
        {
            0.0f,
            0.125f,
            0.25f,
            0.5f,
            DEFAULT_SPEED,
            2.0f,
            4.0f,
            8.0f,
            16.0f,
            32.0f
        };

        private int _defaultIndex;
        private int _playbackSpeedIndex;
        private bool _battleEnded;
        private bool _isPausedByUser;
        /// <summary>
        /// The last nonzero speed index chosen while not paused by the user; unpausing returns to
        /// it.
        /// </summary>
        private int _speedIndexBeforePause;

        /// <summary>
        /// Set while JumpTicksTask advances the ticker with time temporarily running.
        /// </summary>
        private bool _isJumpingAhead;
        private float _originalFixedDeltaTime;

        /// <summary>
        /// True when the user has paused, or when speed index 0 was reached through slow-down or
        /// the end of playback.
        /// </summary>
        private bool IsPaused => _playbackSpeedIndex == 0 || _isPausedByUser;

        public void OnDependenciesInjected()
        {
            // Captured before any speed change, so that OnFrameworkDestroyed can restore the
            // engine's value.
            _originalFixedDeltaTime = Time.fixedDeltaTime;
            _defaultIndex = System.Array.IndexOf(_playbackSpeeds, DEFAULT_SPEED);
            _playbackSpeedIndex = _defaultIndex;
            _speedIndexBeforePause = _defaultIndex;

            battleEndReporter.OnBattleEnded += HandleBattleEnded;
            player.OnPlaybackEnded += ReplayEnded;
        }

        public void OnFrameworkDestroyed()
        {
            Time.timeScale = 1.0f;
            Time.fixedDeltaTime = _originalFixedDeltaTime;
            battleEndReporter.OnBattleEnded -= HandleBattleEnded;
        }

        private void HandleBattleEnded(bool isVictory)
        {
            _allowInput = false;
            _battleEnded = true;
            // Returns to normal speed without a chat message; if the index is already the default,
            // UpdatePlaybackSpeed does nothing.
            UpdatePlaybackSpeed(_defaultIndex, true, false);
        }

        // Prompt to return to Mothership
        internal void ReplayEnded()
        {
            // If the battle has already ended, HandleBattleEnded has taken over and no dialog is
            // shown.
            if (_battleEnded) return;

            _allowInput = false;
            player.CameraData.free = true;
            // Stops time at index 0 and frees the camera before the dialog opens.
            UpdatePlaybackSpeed(0, true, false);

            GenericErrorDialogue dialogue = 
                goFactory.Build("ErrorDialog").GetComponent<GenericErrorDialogue>();

            GenericErrorData data = new GenericErrorData(
                StringTableBase<StringTable>.Instance.GetTitle(StringCode.REPLAY_PLAYBACK_ENDED),
                StringTableBase<StringTable>.Instance.GetBody(StringCode.REPLAY_PLAYBACK_ENDED),
                "QUIT",
                "OK",  
                () => { ReturnToMothership();
                    // The first callback switches to the mothership before closing. Both callbacks
                    // close the dialog, reset the GUI screen state and destroy the dialog object.
                    dialogue.Close();
                    guiInputController.ChangeScreenState(GuiScreens.None, GuiInputType.Toggle);
                    Object.Destroy(dialogue.gameObject);
                },
                () =>
                {
                    dialogue.Close();
                    guiInputController.ChangeScreenState(GuiScreens.None, GuiInputType.Toggle);
                    Object.Destroy(dialogue.gameObject);
                });

            data.enterPressedBehaviour = GenericErrorData.KeybindBehaviour.ClickCancel;
            data.escPressedBehaviour = GenericErrorData.KeybindBehaviour.ClickOK;
            // Keyboard shortcuts are blocked while the dialog is open.
            guiInputController.SetShortCutMode(ShortCutMode.NoKeyboardInputAllowed);
            dialogue.Open(data);
        }

        // Local player is not killed, so they exit to mothership
        private void ReturnToMothership()
        {
            SwitchToMothershipCommand cmd = commandFactory.Build<SwitchToMothershipCommand>();
            cmd.Execute();
        }

        public void Tick(float deltaSec)
        {
            // Input stays off once the battle or playback has ended. It is also ignored while the
            // input controller is disabled or any GUI screen is open.
            if (!_allowInput) return;

            bool cameraInput = false;
            if (!inputController.Enabled && !cameraInput) return;
            if(guiInputController.GetActiveScreen() != GuiScreens.None) return;

            // Replay Cam
            if (Input.GetMouseButtonDown(0))
            {
                // A left click toggles the player's shared camera data between free and locked.
                var camData = player.CameraData;
                bool free = !camData.free;
                camData.free = free;

                WriteToChat("Camera mode: " + PrintCamMode(free));
            }

            // 0 = pause
            if (InputRemapper.Instance.GetButtonDown(InputActions.REPLAY_PAUSE))
            {
                // Pause, speed-up and slow-down form an else-if chain, so at most one of them acts
                // per frame. Pausing sets speed index 0 without a speed message and prints its
                // own; unpausing restores the speed saved before the pause.
                _isPausedByUser = !_isPausedByUser;
                if (_isPausedByUser)
                {
                    UpdatePlaybackSpeed(0, false);
                    WriteToChat("Paused");
                }
                else
                {
                    UpdatePlaybackSpeed(_speedIndexBeforePause, true, true);
                }
            }
            // speed up
            else if (InputRemapper.Instance.GetButtonDown(InputActions.REPLAY_SPEEDUP))
            {
                if (_isPausedByUser)
                {
                    _isPausedByUser = false;
                    // Speed-up while paused resumes at index 1 (0.125x) instead of the saved
                    // speed.
                    UpdatePlaybackSpeed(1, true, true);
                }
                else
                {
                    // Clamping keeps the index in range: at index 9 (32x), a request for 10 clamps
                    // back to 9, so nothing changes or prints.
                    UpdatePlaybackSpeed(_playbackSpeedIndex + 1);
                }
            }
            // slow down
            else if (InputRemapper.Instance.GetButtonDown(InputActions.REPLAY_SLOWDOWN) && !_isPausedByUser)
            {
                // Ignored while the user has paused. From index 1 this reaches 0, which stops time
                // without setting _isPausedByUser.
                UpdatePlaybackSpeed(_playbackSpeedIndex - 1);
            }
        }

        private void JumpTicks(int ticksAmount)
        {
            if (!_isJumpingAhead)
            {
                // A request made while a jump is already running is dropped.
                TaskRunner.Instance.Run(JumpTicksTask(ticksAmount));
                WriteToChat("Jumping " + ticksAmount + " tick(s)");
            }
        }

        private IEnumerator JumpTicksTask(int ticksAmount)
        {
            if (_isJumpingAhead) yield break;

            // Jumps only while paused: time runs at scale 1 until the end of the frame, the ticker
            // jumps, and the scale goes back to 0 if playback is still paused.
            if(IsPaused)
            {
                _isJumpingAhead = true;
                Time.timeScale = 1;

                yield return WaitCache.WaitForEndOfFrame();
                ticker.Jump(ticksAmount);
            }

            if(IsPaused)
            {
                _isJumpingAhead = false;
                Time.timeScale = 0.0f;
            }
        }

        private void UpdatePlaybackSpeed(int idx, bool printToChat = true, bool isUnpauseInput = false)
        {
            idx = Mathf.Clamp(idx, 0, _playbackSpeeds.Length - 1);
            // An unchanged index returns early, so no time values are touched and nothing is
            // printed.
            if (idx == _playbackSpeedIndex) return; // No change
            _playbackSpeedIndex = idx;

            // Only nonzero speeds chosen outside a user pause are remembered for unpausing.
            if (!_isPausedByUser && idx != 0)
            {
                _speedIndexBeforePause = idx;
                if (_speedIndexBeforePause <= 0) _speedIndexBeforePause = 1;
            }

            float speed = _playbackSpeeds[_playbackSpeedIndex];
            Time.timeScale = speed;
            // fixedDeltaTime scales with speed but never drops below 1/60 s. At 1x it is 0.02/0.6,
            // about 0.0333 s; at 0.25x the scaled 0.0083 s is raised to 0.0167 s; at 32x it is
            // about 1.067 s; at 0x it is 1/60 s.
            Time.fixedDeltaTime = Mathf.Max((0.02f / 0.6f) * speed, 1f / 60.0f);

            if (printToChat)
            {
                string isPausedString = "";
                if (isUnpauseInput) isPausedString = "Unpaused. ";
                WriteToChat(isPausedString + "Playback speed: x" + speed);
            }
        }

        private void WriteToChat(string message)
        {
            // Messages appear in chat under the "Replay" label.
            chat.LogMessage(message, "Replay");
        }

        private string PrintCamMode(bool isFree)
        {
            return isFree ? "Free" : "Locked";
        }

        private string PrintBool(bool b)
        {
            return b ? "On" : "Off";
        }

    }
}
