using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fabric;
using Svelto.Command;
using Svelto.Context;
using Svelto.DataStructures;
using Svelto.IoC;
using UnityEngine;
using Simulation;
using Random = System.Random;
using TData = CustomClasses.TeleportAnimFinishedData;

namespace CustomClasses
{
    /// <summary>
    /// Where and how the machine stood when its teleport-out ended, passed to the completion
    /// callback.
    /// </summary>
    struct TeleportAnimFinishedData
    {
        public TeleportAnimFinishedData(int playerId, Vector3 lastMachinePosition, Quaternion lastMachineRotation)
        {
            this.playerId             = playerId;
            this.lastMachinePosition = lastMachinePosition;
            this.lastMachineRotation = lastMachineRotation;
        }

        public int        playerId;
        public Vector3    lastMachinePosition;
        public Quaternion lastMachineRotation;
    }
    
    /// <summary>
    /// Removes a machine cube by cube in random batches, then self-destructs it without explosion
    /// effects. It also runs for the local player before a world switch.
    /// </summary>
    class TeleportAnimSystem : IWaitForFrameworkInitialization
    {
        public static bool PlayAnimationOnWorldSwitch = true;

        /// <summary>
        /// Aims for about 24 batches. Small machines get longer gaps between batches so the
        /// animation does not end abruptly.
        /// </summary>
        const int   TELEPORTATION_STEPS            = 24;
        const float BASE_TIME_BETWEEN_STEPS        = 0.015f;
        const float MAX_TIME_OFFSET_BETWEEN_STEPS  = 0.03f;


        [Inject(true)] internal ICommandFactory         commandFactory           { private get; set; }
        [Inject(true)] internal GameObjectPool          goPool                   { private get; set; }
        [Inject(true)] internal DestructionManager      destructionManager       { private get; set; }
        [Inject(true)] internal NetworkMachineManager   machineManager           { private get; set; }
        [Inject(true)] internal RigidbodyDataContainer  rigidbodyDataContainer   { private get; set; }
        [Inject(true)] internal DrivingSeatsContainer   seatsContainer           { private get; set; }
        [Inject(true)] internal MachineClusterContainer clusterContainer         { private get; set; }
        [Inject(true)] internal Simulation.MachinesContainer machineContainer    { private get; set; }
        [Inject(true)] internal PlayerTeamsContainer    teamsContainer           { private get; set; }
        [Inject(true)] internal LivePlayersContainer    livePlayersContainer     { private get; set; }
        [Inject(true)] internal WorldSwitching          worldSwitching           { private get; set; }
        [Inject(true)] internal GUIInputController      gui                      { private get; set; }
        [Inject(true)] public ICursorMode               cursorMode               { private get; set; }
        [Inject(true)] public CubeRatingData            cubeRating               { private get; set; }

        internal delegate void OnPlayerTeleportedOut(TData data);

        readonly HashSet<int> _playersTeleporting = new HashSet<int>();

        public void OnFrameworkInitialized()
        {
            // The static flag is reset on every initialization, so a value left over from a
            // previous context does not carry over.
            PlayAnimationOnWorldSwitch = true;

            worldSwitching.OnBeforeWorldIsSwitching.Add(OnWorldSwitching());
        }


        IEnumerator OnWorldSwitching()
        {
            if (PlayAnimationOnWorldSwitch && livePlayersContainer.IsPlayerAlive(TargetType.Player, teamsContainer.localPlayerId))
            {
                // Shows the dummy screen, which blocks keyboard shortcuts during the animation,
                // and leaves free cursor mode.
                gui.ChangeScreenState(GuiScreens.DummyScreen, GuiInputType.Show);
                cursorMode.PopFreeMode();
                // The world switch waits until the animation has finished.
                yield return TeleportOutTask(teamsContainer.localPlayerId, null);
            }
            else
            {
                yield return null;
            }
        }


        public bool IsPlayerTeleporting(int playerId)
        {
            return _playersTeleporting.Contains(playerId);
        }


        public bool IsLocalPlayerTeleporting()
        {
            return _playersTeleporting.Contains(teamsContainer.localPlayerId);
        }


        public void TeleportOut(int playerId, OnPlayerTeleportedOut onComplete)
        {
            TaskRunner.Instance.Run(TeleportOutTask(playerId, onComplete));
        }


        public IEnumerator TeleportOutTask(int playerId, OnPlayerTeleportedOut onComplete)
        {
            // Repeat requests for a player already teleporting are ignored. The first caller's
            // onComplete is the only one that fires.
            if (_playersTeleporting.Contains(playerId))
                yield break;

            if (WorldSwitching.GetGameState() != GameState.Simulation)
                yield break;

            // Must be removed again on every exit path. PlayerFinishedTeleporting does this.
            _playersTeleporting.Add(playerId);

            int combinedLookupKey = machineContainer.GetCombinedKeyForActiveMachinePlayerOnly(playerId);

            IMachineMap machineMap   = machineManager.GetMachineMapLookupKey(combinedLookupKey);
            List<InstantiatedCube>    remainingCubes = machineMap.GetRemainingCubes().ToList();

            MachineCluster   cluster = clusterContainer.GetMachineClusterLookupKey(combinedLookupKey);
            Rigidbody        rb      = rigidbodyDataContainer.GetRigidBodyDataLookupKey(combinedLookupKey);

            Transform        seat             = seatsContainer.GetDrivingSeatLookupKey(combinedLookupKey);
            bool             isMe             = teamsContainer.IsMe(playerId, TargetType.Player);

            Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_vfx_kube_teleport_seq", EventAction.PlaySound, seat.gameObject);

            // The fallback pose, used when the machine dies or is too small to animate.
            Vector3    lastPos = rb.position;
            Quaternion lastRot = rb.rotation;

            // A machine of one cube or fewer, or a dead player, skips the animation and finishes
            // at once.
            if (remainingCubes.Count <= 1 || livePlayersContainer.IsPlayerDead(TargetType.Player, playerId))
            {
                PlayerFinishedTeleporting(playerId, lastPos, lastRot, onComplete);
                yield break;
            }


            // The pilot seat is left out of the random batches. SelfDestruct removes it at the
            // end.
            remainingCubes = remainingCubes.Where(x => !cubeRating.IsPilotSeat(x.CubeType)).ToList();

            float waitTime      = BASE_TIME_BETWEEN_STEPS;
            // Cubes per batch. For example, 30 cubes gives 1 per batch and 100 gives 4.
            int   cubesPerTick  = remainingCubes.Count / TELEPORTATION_STEPS;

            if (cubesPerTick <= 3)
            {
                // Extra delay for sparse batches. For example, 1 cube per batch gives 0.015 +
                // (2/3)*0.03 = 0.035 s, and 3 per batch gives no extra. Integer subtraction
                // happens before the float division.
                waitTime += ((3 - Mathf.Max(1, cubesPerTick)) / 3f) * MAX_TIME_OFFSET_BETWEEN_STEPS;
            }

            // Machines with more than 12 cubes remove at least 2 per batch, while smaller ones
            // remove at least 1.
            if (remainingCubes.Count > 12)
            {
                if (cubesPerTick < 2)
                    cubesPerTick = 2;
            }
            else
            {
                if (cubesPerTick < 1)
                    cubesPerTick = 1;
            }

            // The seed comes from the player, the batch size and network time floored to 5-second
            // buckets. Clients that start in the same bucket pick the same cube order. The product
            // can overflow int and wrap.
            Random      rand  = new Random((int)((1 + playerId) * cubesPerTick * 8192 * Mathf.FloorToInt(NetworkTime.FloatTime * 0.2f)));

            while (remainingCubes.Count != 0)
            {
                // Checked before every batch, because the player can die mid-animation.
                if (livePlayersContainer.IsPlayerDead(TargetType.Player, playerId))
                {
                    PlayerFinishedTeleporting(playerId, lastPos, lastRot, onComplete);
                    yield break;
                }
                
                FasterList<InstantiatedCube> teleportedCubes = new FasterList<InstantiatedCube>();

                for (int i = 0; i < cubesPerTick; i++)
                {
                    // The last batch may be partly empty when the cubes run out.
                    if (remainingCubes.Count == 0) continue;

                    var chosenCube = remainingCubes[rand.Next(remainingCubes.Count)];
                    remainingCubes.Remove(chosenCube);
                    teleportedCubes.Add(chosenCube);
                }

                // The count is taken from the live machine, not from the shuffled list, so it
                // reflects cubes destroyed elsewhere.
                int remainingCubesOnMachine = machineMap.GetRemainingCubes().Count;
                destructionManager.TeleportOutCubes(playerId, teleportedCubes, machineMap, remainingCubesOnMachine, rb, isMe, cluster, TargetType.Player);

                if (remainingCubes.Count == 0)
                {
                    // The pose is captured before self-destruct, while the rigidbody still shows
                    // the final placement.
                    lastPos = rb.position;
                    lastRot = rb.rotation;
                    SelfDestruct(playerId);
                    break;
                }

                yield return WaitCache.GetWait(waitTime);
            }

            // Wait for a small bit before playing destruction anim
            yield return WaitCache.GetWait(0.2f);

            PlayerFinishedTeleporting(playerId, lastPos, lastRot, onComplete);
        }

        void PlayerFinishedTeleporting(int pid, Vector3 pos, Quaternion rot, OnPlayerTeleportedOut action)
        {
            // Removed before the callback, so onComplete can start a new teleport for the same
            // player.
            _playersTeleporting.Remove(pid);
            // Also runs after the in-loop SelfDestruct. The dead check in SelfDestruct makes the
            // second call do nothing.
            SelfDestruct(pid);

            action?.Invoke(new TData(pid, pos, rot));
        }

        void SelfDestruct(int pid)
        {
            // Players already dead are skipped, so self-destruct happens at most once per life.
            if (!livePlayersContainer.IsPlayerDead(TargetType.Player, pid))
            {
                if (teamsContainer.IsMe(pid, TargetType.Player))
                {
                    OnSelfDestructClientCommand cmd = commandFactory.Build<OnSelfDestructClientCommand>();
                    cmd.playExplosion                = false;
                    cmd.playCubeDestructionParticles = false;
                    cmd.Execute();
                }
                else
                {
                    // Remote players are marked dead locally before the command runs. The local
                    // player goes through its own self-destruct command instead.
                    livePlayersContainer.MarkAsDead(TargetType.Player, pid);
                    SelfDestructClientCommand cmd = commandFactory.Build<SelfDestructClientCommand>(pid);
                    cmd.playExplosion                = false;
                    cmd.playCubeDestructionParticles = false;
                    cmd.Execute();
                }
            }
        }
    }
}
