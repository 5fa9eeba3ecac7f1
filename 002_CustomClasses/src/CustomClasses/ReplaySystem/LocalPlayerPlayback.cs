/*
 * Drives the local player's machine and camera from recorded LocalPlayerFrames during replay
 * playback. The constructor indexes the replay's frames by tick and remembers the highest tick. On
 * each call, LateTick either applies the frame stored for the current tick or interpolates between
 * the last exact frame and the next stored one. It uses the ticker's partial time to place the
 * blend within the tick. The chosen frame sets the camera's mouse angles and, for full frames
 * while the player is alive, the rigidbody pose, velocity and weapon target point.
 */
using System.Collections.Generic;
using Framework.ES;
using Framework.Tick;
using Simulation;
using Svelto.IoC;
using UnityEngine;

namespace CustomClasses.ReplaySystem
{
    internal class LocalPlayerPlayback : IComponent, ILateTickable
    {
        [Inject(true)]
        private RigidbodyDataContainer rigidbodyContainer { get; set; }

        [Inject(true)]
        private PlayerTeamsContainer teamsContainer { get; set; }

        [Inject(true)]
        private LivePlayersContainer livePlayerContainer { get; set; }

        [Inject(true)]
        private WeaponRaycastContainer raycastContainer { get; set; }

        [Inject(true)]
        private CustomClasses.Simulation.MachinesContainer machinesContainer { get; set; }

        public LocalPlayerPlayback(Replay replay, IReplayTicker ticker, ReplayCameraData cameraData)
        {
            this.replay = replay;
            this.replayTicker = ticker;
            this.cameraData = cameraData;
            // A later frame with a duplicate tick replaces an earlier one in frameDict.
            foreach (LocalPlayerFrame localPlayerFrame in replay.localPlayerMotionData)
            {
                this.frameDict[localPlayerFrame.tick] = localPlayerFrame;
                if (localPlayerFrame.tick > this._endingPlayerFrameTick)
                {
                    this._endingPlayerFrameTick = localPlayerFrame.tick;
                }
            }
        }

        public void LateTick(float deltaSec)
        {
            // Nothing is applied until the local player id is registered with the teams container.
            if (!this.teamsContainer.OwnIdIsRegistered())
            {
                return;
            }
            int currentTick = this.replayTicker.GetCurrentTick();
            // Fraction of the current tick already elapsed, e.g. partial time 0.01 with a 0.02
            // interval gives 0.5.
            float num = this.replayTicker.GetPartialTime() / this.replay.GetTickingInterval();
            int combinedKeyPlayer = LookupKey.GetCombinedKeyPlayer(this.teamsContainer.localPlayerId, this.machinesContainer.GetActiveMachineId(TargetType.Player, this.teamsContainer.localPlayerId));
            Rigidbody rigidBodyDataLookupKey = this.rigidbodyContainer.GetRigidBodyDataLookupKey(combinedKeyPlayer);
            WeaponRaycast weaponRaycastLookupKey = this.raycastContainer.GetWeaponRaycastLookupKey(combinedKeyPlayer);
            LocalPlayerFrame localPlayerFrame = null;
            LocalPlayerFrame localPlayerFrame2;
            // An exact frame is applied only once per tick; later LateTick calls in the same tick
            // fall through to interpolation, so motion keeps advancing with partial time.
            if (this._lastNonInterpFrameReplayTick != currentTick && this.frameDict.TryGetValue(currentTick, out localPlayerFrame2))
            {
                localPlayerFrame = localPlayerFrame2;
                this._lastNonInterpFrame = localPlayerFrame2;
                this._lastNonInterpFrameReplayTick = currentTick;
            }
            else
            {
                // Searches forward one tick at a time for the next stored frame, stopping at the
                // last recorded tick; if none is found the out value is null and no frame is
                // applied.
                int key = currentTick;
                LocalPlayerFrame localPlayerFrame3;
                do
                {
                    key++;
                }
                while (!this.frameDict.TryGetValue(key, out localPlayerFrame3) && key < this._endingPlayerFrameTick);
                // Until an exact frame has been hit, nothing is interpolated.
                if (localPlayerFrame3 != null && this._lastNonInterpFrame != null)
                {
                    // t places currentTick plus the partial fraction within the span from the last
                    // exact frame's tick to key. Example: last exact tick 4, key 8, currentTick 5,
                    // partial 0.5 gives num2=3, num3=4 and t=1-0.75+0.5*0.25=0.375, i.e. tick 5.5.
                    float num2 = key - currentTick;
                    int num3 = key - this._lastNonInterpFrame.tick;
                    float num4 = num2 / num3;
                    float num5 = 1f / num3;
                    float t = 1f - num4 + num * num5;
                    localPlayerFrame = LocalPlayerFrame.Interpolate(this._lastNonInterpFrame, localPlayerFrame3, t);
                }
            }
            if (localPlayerFrame != null)
            {
                this.cameraData.mouseHorizontalAngle = localPlayerFrame.mouse.x;
                this.cameraData.mouseVerticalAngle = localPlayerFrame.mouse.y;
                // Wraps the horizontal angle once by 360 toward zero, e.g. 370 becomes 10 and -400
                // becomes -40.
                if (Mathf.Abs(this.cameraData.mouseHorizontalAngle) > 360f)
                {
                    this.cameraData.mouseHorizontalAngle -= 360f * Mathf.Sign(this.cameraData.mouseHorizontalAngle);
                }
                // Mouse-only frames, or a player who is not alive, move only the camera.
                if (!localPlayerFrame.isMouseOnly && this.livePlayerContainer.IsPlayerAlive(TargetType.Player, this.teamsContainer.localPlayerId))
                {
                    rigidBodyDataLookupKey.MovePosition(localPlayerFrame.position);
                    rigidBodyDataLookupKey.MoveRotation(localPlayerFrame.rotation);
                    // Velocity is assigned only on non-kinematic bodies; kinematic ones get just
                    // the MovePosition and MoveRotation pose.
                    if (!rigidBodyDataLookupKey.isKinematic)
                    {
                        rigidBodyDataLookupKey.velocity = localPlayerFrame.velocity;
                    }
                    weaponRaycastLookupKey.targetPoint = localPlayerFrame.target;
                }
            }
        }

        private const int MAX_PLAYBACKS_PER_FRAME = 60;

        private IReplayTicker replayTicker;

        private Replay replay;

        private ReplayCameraData cameraData;

        private Dictionary<int, LocalPlayerFrame> frameDict = new Dictionary<int, LocalPlayerFrame>();

        private LocalPlayerFrame _lastNonInterpFrame;

        /// <summary>
        /// Starts at -10 so that it differs from the current tick at start-up.
        /// </summary>
        private int _lastNonInterpFrameReplayTick = -10;

        /// <summary>
        /// Highest tick among the recorded frames; bounds the forward search in LateTick.
        /// </summary>
        private int _endingPlayerFrameTick;
    }
}
