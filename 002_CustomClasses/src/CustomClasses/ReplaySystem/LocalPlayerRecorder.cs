/*
 * Captures the local player's state into Replay.localPlayerMotionData on each ticker tick. A frame
 * is added every 4th tick while alive and every 6th tick while dead. Dead frames are flagged
 * mouse-only, so only the tick and camera mouse angles get serialized. The weapon target point is
 * read on every tick but stored one tick late.
 */
using Framework.ES;
using Simulation;
using Svelto.IoC;
using UnityEngine;

namespace CustomClasses.ReplaySystem
{
    internal class LocalPlayerRecorder : IComponent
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

        public LocalPlayerRecorder(Replay replay, IReplayTicker ticker, ReplayCameraData cameraData)
        {
            this.replay = replay;
            // Recording runs through the ticker's OnTick event, which is the only caller of the
            // private OnTick handler.
            ticker.OnTick += this.OnTick;
            this.cameraData = cameraData;
        }

        private void OnTick(int tick)
        {
            if (!this.teamsContainer.OwnIdIsRegistered())
            {
                return;
            }
            int localPlayerId = this.teamsContainer.localPlayerId;
            bool flag = this.livePlayerContainer.IsPlayerDead(TargetType.Player, localPlayerId);
            bool flag2;
            if (flag)
            {
                // Example: tick 12 records both alive and dead; tick 18 records only when dead (18
                // % 6 == 0, 18 % 4 == 2).
                flag2 = (tick % 6 == 0);
            }
            else
            {
                flag2 = (tick % 4 == 0);
            }
            int combinedKeyPlayer = LookupKey.GetCombinedKeyPlayer(localPlayerId, this.machinesContainer.GetActiveMachineId(TargetType.Player, localPlayerId));
            WeaponRaycast weaponRaycastLookupKey = this.raycastContainer.GetWeaponRaycastLookupKey(combinedKeyPlayer);
            if (flag2)
            {
                Rigidbody rigidBodyDataLookupKey = this.rigidbodyContainer.GetRigidBodyDataLookupKey(combinedKeyPlayer);
                Transform transform = rigidBodyDataLookupKey.transform;
                Vector2 mouse = new Vector2(this.cameraData.mouseHorizontalAngle, this.cameraData.mouseVerticalAngle);
                // The stored target is _prevTarget, the weapon target point captured on the
                // previous tick, not the current one.
                LocalPlayerFrame item = new LocalPlayerFrame(tick, transform.position, transform.rotation, this._prevTarget, rigidBodyDataLookupKey.velocity, mouse, flag);
                this.replay.localPlayerMotionData.Add(item);
            }
            // Updated on every tick, even when no frame is written, so the next recorded frame
            // gets the value from the tick just before it.
            this._prevTarget = weaponRaycastLookupKey.targetPoint;
        }

        private ReplayCameraData cameraData;

        private Replay replay;

        private Vector3 _prevTarget;
    }
}
