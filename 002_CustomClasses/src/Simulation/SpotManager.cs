/*
 * Lets the local player spot an enemy machine by aiming the camera at it, keeps a timed list of
 * spotted enemies, and tracks when the local player has been spotted. HandleCharacterInput
 * rate-limits spot presses and enforces a cooldown after a failed attempt. GetTargettedPlayer
 * picks the visible enemy nearest the camera ray, and SendEnemySpotted reports it to the server
 * before Spot updates local state. Remote reports come in through RemoteEnemySpottedReceived and
 * reach the same Spot method. Tick expires entries after fifteen seconds minus any jammer
 * reduction and raises SpotEnded, as destruction and spawn-out do too.
 */
using System;
using System.Collections.Generic;
using Fabric;
using CustomClasses.Simulation;
using Framework.ES;
using Framework.Tick;
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
    internal class SpotManager : ISpotManager, IComponent, IInitialize, ITickable, IHandleCharacterInput, IInputComponent
    {
        /// <summary>
        /// Each event starts with an empty delegate, so raising it needs no null check.
        /// </summary>
        public event Action<int> EnemySpotted = delegate { };
        public event Action<int> SpotEnded = delegate { };
        /// <summary>
        /// Receives the cooldown length in seconds.
        /// </summary>
        public event Action<float> SpotCooldownTriggered = delegate { };

        [Inject]
        public MachineRootContainer machineRootContainer { private get; set; }
        [Inject]
        public RigidbodyDataContainer rigidbodyDataContainer { private get; set; }
        [Inject]
        public CubeJammerManager jammerManager { private get; set; }
        [Inject]
        public MachineClusterContainer machineClusterContainer { private get; set; }
        [Inject]
        public MachinesContainer machineContainer { private get; set; }
        [Inject]
        public PlayerNamesContainer playerNamesContainer { private get; set; }
        [Inject]
        public PlayerTeamsContainer playerTeamsContainer { private get; set; }
        [Inject]
        public LivePlayersContainer livePlayersContainer { private get; set; }
        [Inject]
        public MachineSpawnDispatcher machineDispatcher { private get; set; }
        [Inject]
        public INetworkEventManagerClient eventManager { private get; set; }
        [Inject]
        internal ICommandFactory commandFactory { private get; set; }
        [Inject]
        internal DestructionReporter destructionReporter { private get; set; }
        [Inject]
        internal ZoomMode zoomMode { private get; set; }
        [Inject]
        internal HintSystemController hints { private get; set; }

        /// <summary>
        /// Cooldown in seconds after a spot attempt that found no target.
        /// </summary>
        private const float _respotLimit = 5f;
        /// <summary>
        /// Minimum gap between spots sent by SendEnemySpotted. GetTargettedPlayer also uses it as
        /// the upward offset added to each centre of mass.
        /// </summary>
        private const float _fastRespotLimit = 0.1f;
        /// <summary>
        /// Multiplier on a target's squared half-diagonal when testing how close the camera ray
        /// passes.
        /// </summary>
        private const float _radiusScaleSqrt = 1.414f;
        /// <summary>
        /// Its square, 52349.44, is the squared-distance cutoff written out in GetTargettedPlayer.
        /// </summary>
        private const float _spotMaxDistance = 228.8f;
        /// <summary>
        /// Squared camera distance (10 units) beyond which the aim tolerance starts to grow.
        /// </summary>
        private const float _spotDistScalingStartSq = 100f;
        /// <summary>
        /// Largest factor on the aim tolerance, reached at a squared camera distance of 81796.
        /// </summary>
        private const float _finalDistScalingScaleSq = 25f;
        private static readonly string SPOT_BEEP = "KUB_DEMO_fabric_GUI_spotted_friendly";

        /// <summary>
        /// These start one limit before level load so the first press is not blocked. At t = 1 s,
        /// TimeSinceLastFailedSpot is 6, which is above 5.
        /// </summary>
        private float _playerLastFailedSpotAttempt = -_respotLimit;
        private float _playerLastSpotAttempt = -_fastRespotLimit;
        /// <summary>
        /// -1 means not spotted. Tick sets it back to -1 once the spotted duration has passed.
        /// </summary>
        private float _localPlayerSpottedTime = -1f;
        /// <summary>
        /// Created in OnDependenciesInjected; Tick and Spot need it to exist.
        /// </summary>
        private List<SpotData> _spottedPlayers;
        private Transform _camera;
        private SpottedMarkerView _spottedMarker;

        /// <summary>
        /// Spots locally and sends the server event with a dependency of -1 rather than the player
        /// id. It skips the timing and machine-id checks of the overload below.
        /// </summary>
        private void SendEnemySpotted(int pid)
        {
            Spot(pid, machineContainer.GetActiveMachineId(TargetType.Player, pid));
            eventManager.SendEventToServer(NetworkEvents.NetworkEvent.EnemySpotted, new PlayerIdDependency(-1), Riptide.MessageSendMode.unreliable);
        }

        /// <summary>
        /// Drops the request when less than _fastRespotLimit has passed since the last sent spot,
        /// or when mid is no longer the player's active machine. Otherwise it sends to the server,
        /// stamps the attempt time and spots locally.
        /// </summary>
        private void SendEnemySpotted(int pid, int mid)
        {
            if (TimeSinceLastSpot() > _fastRespotLimit)
            {
                if (mid != machineContainer.GetActiveMachineId(TargetType.Player, pid))
                {
                    return;
                }
                eventManager.SendEventToServer(NetworkEvents.NetworkEvent.EnemySpotted, new PlayerIdDependency(pid), Riptide.MessageSendMode.unreliable);
                _playerLastSpotAttempt = GetCurrentTimestamp();
                Spot(pid, mid);
            }
        }

        private void SendSpotEnded(int pid)
        {
            SpotEnded(pid);
        }

        public void RemoteEnemySpottedReceived(int pid)
        {
            // The remote report carries only the player id, so the current active machine id is
            // looked up.
            Spot(pid, machineContainer.GetActiveMachineId(TargetType.Player, pid));
        }

        private void PlayerDestroyed(SpawnOutParamaters paramaters)
        {
            PlayerDestroyed(paramaters.playerId);
        }

        /// <summary>
        /// Removes any entry for the player and raises SpotEnded even if that player was not
        /// spotted.
        /// </summary>
        private void PlayerDestroyed(int playerId)
        {
            _spottedPlayers.RemoveAll(x => x.playerID == playerId);
            SendSpotEnded(playerId);
        }

        public void HandleCharacterInput(InputCharacterData data)
        {
            // Runs on each input frame with the spot axis pressed, but only while the local player
            // is alive.
            if ((data[CharacterInputAxis.SPOT] > 0f) && !livePlayersContainer.IsPlayerDead(TargetType.Player, playerTeamsContainer.localPlayerId))
            {
                float time = TimeSinceLastSpot();
                // Presses less than 0.13333 s after the last attempt are ignored without any
                // sound.
                if ((time > 0.13333f))
                {
                    float failTime = TimeSinceLastFailedSpot();
                    // Within five seconds of a failed attempt, a press only plays the fail sound
                    // and does not search for a target again.
                    if (failTime > _respotLimit)
                    {
                        int targettedPlayer = GetTargettedPlayer();
                        if (targettedPlayer != -1)
                        {
                            int mid = machineContainer.GetActiveMachineId(TargetType.Player, targettedPlayer);
                            SendEnemySpotted(targettedPlayer, mid);
                            if (WorldSwitching.IsMultiplayer()) hints.ConditionCompleted(HintType.SpotEnemy);
                            // Returns before the timestamp below because SendEnemySpotted stamps
                            // it itself, and only when the spot is actually sent.
                            return;
                        }
                        else
                        {
                            // No visible target: start the cooldown, tell listeners how long it
                            // lasts and play the fail sound.
                            _playerLastFailedSpotAttempt = GetCurrentTimestamp();
                            SpotCooldownTriggered(_respotLimit);
                            PlaySpotFailedSound();
                        }                        
                    }
                    else
                    {
                        PlaySpotFailedSound();
                    }
                    // Both failure paths count as an attempt for the 0.13333 s gate.
                    _playerLastSpotAttempt = GetCurrentTimestamp();
                }                        
            }
        }

        public void OnDependenciesInjected() 
        {
            _spottedPlayers = new List<SpotData>();

            // Both removal paths lead to PlayerDestroyed, so an enemy that dies or spawns out
            // stops being tracked at once.
            machineDispatcher.onSpawnedOut += PlayerDestroyed;
            destructionReporter.OnMachineDestroyed += PlayerDestroyed;
        }

        public void RegisterView(SpottedMarkerView view)
        {
            _spottedMarker = view;
        }

        public void RegisterView(SpotCooldownDisplay view)
        {
            // Only calls Register; the manager keeps no reference to this display.
            view.Register();
        }

        public void Tick(float deltaSec)
        {
            float currentTime = GetCurrentTimestamp();
            // Expired entries are marked with id -1 and removed after the loop, because the list
            // cannot shrink while foreach enumerates it. Example: a reduction of 5 gives 10 s, so
            // an entry spotted at 20 s ends on the first tick after 30 s.
            foreach (SpotData playerData in _spottedPlayers)
            {
                float spottingDuration = 15f - jammerManager.GetSpottingReduction(playerData.playerID);
                if (TimeDifference(playerData.spotTime, currentTime) > spottingDuration)
                {
                    SendSpotEnded(playerData.playerID);
                    playerData.playerID = -1;
                }
            }
            _spottedPlayers.RemoveAll(x => x.playerID == -1);

            float localPlayerSpottingDuration = 15f - jammerManager.GetSpottingReduction(playerTeamsContainer.localPlayerId);
            // The -1 start value fails the > 0 test, so nothing happens until the local player has
            // been spotted.
            if (_localPlayerSpottedTime > 0 && TimeDifference(_localPlayerSpottedTime, currentTime) > localPlayerSpottingDuration)
            {
                _localPlayerSpottedTime = -1;
            }
        }

        private void Spot(int pid, int mid)
        {
            // Enemies go into the timed list and spotting the local player shows the marker; any
            // other player is ignored.
            if (playerTeamsContainer.IsOnEnemyTeam(TargetType.Player, pid))
            {
                // Raised even when the enemy is already in the list.
                EnemySpotted(pid);
                SpotData data = _spottedPlayers.Find(x => x.playerID == pid);
                if (data == null)
                {
                    float spotDuration = 15f;
                    float targetDuration = 0;
                    // In singleplayer, a nonzero player on team 250 gets a spot time 10,000,000 s
                    // in the future. Elapsed time in Tick then stays negative, so the spot never
                    // expires. The spot sound plays only for new entries.
                    if (WorldSwitching.IsSingleplayer() && pid != 0 && playerTeamsContainer.GetPlayerTeam(TargetType.Player, pid) == 250)
                    {
                        spotDuration = 10000000;
                        targetDuration = spotDuration;
                    }
                    PlaySpotSound(pid, mid);
                    SpotData newSpot = new SpotData(pid, GetCurrentTimestamp() + targetDuration);
                    _spottedPlayers.Add(newSpot);
                }
                else
                {
                    // Those same players keep their far-future time instead of being reset to now.
                    if (WorldSwitching.IsSingleplayer() && pid != 0 && playerTeamsContainer.GetPlayerTeam(TargetType.Player, pid) == 250)
                    {
                        return;
                    }
                    // Resetting spotTime restarts the expiry count. SpotData is a class, so the
                    // entry returned by Find is the one stored in the list.
                    data.spotTime = GetCurrentTimestamp();
                }
            }
            else if (playerTeamsContainer.IsMe(pid, TargetType.Player))
            {
                // A SpottedMarkerView must have called RegisterView before the local player is
                // spotted.
                _spottedMarker.Show(pid);
                _localPlayerSpottedTime = GetCurrentTimestamp();
                PlaySpottedSound();
            }
        }

        private int GetTargettedPlayer()
        {
            float minSqrDistance = float.MaxValue;
            int targetPlayerId = -1;
            // Camera.main is looked up once and then cached.
            if (_camera == null)
            {
                _camera = Camera.main.transform;
            }

            Vector3 cameraPosition = _camera.position;
            if(zoomMode.zoomed)
            {
                // In zoom mode the line-of-sight origin is raised by 0.8 units.
                cameraPosition += Vector3.up * 0.8f;
            }

            // Both the local point and each enemy point sit _fastRespotLimit (0.1 units) above the
            // centre of mass.
            Vector3 localPlayerEffectivePosition = rigidbodyDataContainer.GetRigidBodyData(TargetType.Player, playerTeamsContainer.localPlayerId).worldCenterOfMass + Vector3.up * _fastRespotLimit;
            IEnumerable<int> enemies = playerTeamsContainer.GetPlayersOnEnemyTeam(TargetType.Player);
            foreach (int player in enemies)
            {
                if (livePlayersContainer.IsPlayerDead(TargetType.Player, player)) continue;

                int mid = machineContainer.GetActiveMachineId(TargetType.Player, player);
                GameObject boardRoot = machineRootContainer.GetMachineRoot(TargetType.Player, player, mid);
                if (boardRoot == null) continue;

                Rigidbody body = rigidbodyDataContainer.GetRigidBodyData(TargetType.Player, player);
                Vector3 spotPoint = body.worldCenterOfMass + Vector3.up * _fastRespotLimit;

                float distance = (spotPoint - localPlayerEffectivePosition).sqrMagnitude;
                Vector3 vectorFromLocalPlayerToPoint = body.worldCenterOfMass - localPlayerEffectivePosition;
                float angle = Vector3.Angle(_camera.forward, vectorFromLocalPlayerToPoint);
                // Skips enemies more than 45 degrees off the camera's forward, measured from the
                // local player. 52349.44 is 228.8 squared, so it is compared with the squared
                // distance.
                if (angle > 45) continue;
                if (distance > 52349.44f) continue;

                Vector3 vectorFromCameraToPoint = body.worldCenterOfMass - cameraPosition;
                float sqrDistanceCameraToPoint = Vector3.Dot(vectorFromCameraToPoint, vectorFromCameraToPoint);
                float ab = Vector3.Dot(vectorFromCameraToPoint, _camera.forward);
                // Squared distance from the target to the camera ray by Pythagoras: the squared
                // length minus the squared projection onto forward, which is a unit vector.
                float distanceToRay = sqrDistanceCameraToPoint - ab * ab;

                MachineCluster cluster = machineClusterContainer.GetMachineCluster(TargetType.Player, player, mid);
                Bounds vertexArrayProvider = cluster.root.bounds;
                // The squared half-diagonal of the cluster bounds sets how far off the ray the aim
                // may fall.
                float sqrBoundsSize = vertexArrayProvider.extents.sqrMagnitude;

                float distanceScaling = 1f;
                if (sqrDistanceCameraToPoint > _spotDistScalingStartSq)
                {
                    // The factor rises linearly with squared distance, from 1 at 100 (10 units) to
                    // 25 at 81796. InverseLerp clamps it, so it stays 25 beyond that.
                    distanceScaling = Mathf.Lerp(1, _finalDistScalingScaleSq, Mathf.InverseLerp(_spotDistScalingStartSq, 81796, sqrDistanceCameraToPoint));
                }

                // Example: extents (1,1,2) give 6, so at close range the ray must pass within a
                // squared 8.484, and at full scaling within 212.1. The second test keeps only
                // enemies closer to the ray than the best so far, so the enemy nearest the
                // crosshair wins.
                if (distanceToRay < sqrBoundsSize * _radiusScaleSqrt * distanceScaling && distanceToRay < minSqrDistance)
                {
                    Transform transform = body.transform;
                    Vector3[] transformedVertices = VertexArrayFromBounds(vertexArrayProvider);
                    foreach (Vector3 vertex in transformedVertices)
                    {
                        Vector3 point = transform.TransformPoint(vertex);
                        // Bounds points are mapped through the rigidbody transform and line-cast
                        // from the camera on the spot layer. The enemy counts as visible if a
                        // point has a clear line, or if the first hit belongs to the same machine
                        // board; the first such point ends the check.
                        bool hitSomething = Physics.Linecast(cameraPosition, point, out RaycastHit raycastHit, GameLayers.SPOT);
                        if (!hitSomething || hitSomething && GameUtility.GetMachineBoard(raycastHit.collider.transform) == boardRoot)
                        {
                            minSqrDistance = distanceToRay;
                            targetPlayerId = player;
                            break;
                        }
                    }
                }
            }
            return targetPlayerId;
        }

        /// <summary>
        /// Returns the centre and all eight corners of the bounds, nine points in all.
        /// </summary>
        private Vector3[] VertexArrayFromBounds(Bounds bounds)
        {
            return new Vector3[9] {
            bounds.center,
            bounds.center + bounds.extents,
            bounds.center - bounds.extents,
            bounds.center + new Vector3(bounds.extents.x, bounds.extents.y, -bounds.extents.z),
            bounds.center + new Vector3(-bounds.extents.x, bounds.extents.y, -bounds.extents.z),
            bounds.center + new Vector3(-bounds.extents.x, -bounds.extents.y, bounds.extents.z),
            bounds.center + new Vector3(bounds.extents.x, -bounds.extents.y, bounds.extents.z),
            bounds.center + new Vector3(bounds.extents.x, -bounds.extents.y, -bounds.extents.z),
            bounds.center + new Vector3(-bounds.extents.x, bounds.extents.y, bounds.extents.z)
            };
        }

        private void PlaySpotSound(int pid, int mid)
        {
            Fabric.EventManager.Instance.PostEvent(SPOT_BEEP);
            // The voice line depends on the spotted robot's class, found from the player's name
            // and machine id.
            commandFactory.Execute<PlayVOCommand>(cmd => cmd.InjectAudioEvent(ClassToVOEvent(LobbyClientUnity.GetRobotClass(playerNamesContainer.GetPlayerName(pid), mid))));
        }

        private void PlaySpottedSound()
        {
            Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_GUI_spotted_enemy");
        }

        private void PlaySpotFailedSound()
        {
            Fabric.EventManager.Instance.PostEvent("KUB_DEMO_fabric_GUI_TeleCoolDownExpand");
        }

        /// <summary>
        /// Unknown, Gunbed and any unlisted class get the generic enemy line; both Megabot classes
        /// share one line.
        /// </summary>
        private string ClassToVOEvent(RobotClass robotClass)
        {
            switch (robotClass)
            {
                case RobotClass.unknown: return "VO_Spotting_VO_ENEMY";
                case RobotClass.Gunbed: return "VO_Spotting_VO_ENEMY";
                case RobotClass.Scout: return "VO_Spotting_VO_SCOUT";
                case RobotClass.ScoutWalker: return "VO_Spotting_VO_SCO_walker";
                case RobotClass.ScoutCruiser: return "VO_Spotting_VO_SCO_cruiser";
                case RobotClass.ScoutDrone: return "VO_Spotting_VO_SCO_drone";
                case RobotClass.ScoutFlier: return "VO_Spotting_VO_SCO_flier";
                case RobotClass.ScoutHover: return "VO_Spotting_VO_SCO_hover";
                case RobotClass.ScoutTank: return "VO_Spotting_VO_SCO_tank";
                case RobotClass.SMGDrone: return "VO_Spotting_VO_SMG_drone";
                case RobotClass.Interceptor: return "VO_Spotting_VO_INTERCEPTOR";
                case RobotClass.SMGHover: return "VO_Spotting_VO_SMG_hover";
                case RobotClass.SMGCruiser: return "VO_Spotting_VO_SMG_cruiser";
                case RobotClass.SMGTank: return "VO_Spotting_VO_SMG_tank";
                case RobotClass.SMGWalker: return "VO_Spotting_VO_SMG_walker";
                case RobotClass.PlasmaDrone: return "VO_Spotting_VO_PLA_drone";
                case RobotClass.PlasmaBomber: return "VO_Spotting_VO_PLA_flier";
                case RobotClass.PlasmaHover: return "VO_Spotting_VO_PLA_hover";
                case RobotClass.PlasmaCruiser: return "VO_Spotting_VO_PLA_cruiser";
                case RobotClass.PlasmaTank: return "VO_Spotting_VO_PLA_tank";
                case RobotClass.PlasmaWalker: return "VO_Spotting_VO_PLA_walker";
                case RobotClass.RailDrone: return "VO_Spotting_VO_RAI_drone";
                case RobotClass.RailFlier: return "VO_Spotting_VO_RAI_flier";
                case RobotClass.RailHover: return "VO_Spotting_VO_RAI_hover";
                case RobotClass.RailCruiser: return "VO_Spotting_VO_RAI_cruiser";
                case RobotClass.RailTank: return "VO_Spotting_VO_RAI_tank";
                case RobotClass.RailWalker: return "VO_Spotting_VO_RAI_walker";
                case RobotClass.NanoDrone: return "VO_Spotting_VO_MED_drone";
                case RobotClass.NanoFlier: return "VO_Spotting_VO_MED_flier";
                case RobotClass.NanoHover: return "VO_Spotting_VO_MED_hover";
                case RobotClass.NanoCruiser: return "VO_Spotting_VO_MED_cruiser";
                case RobotClass.NanoTank: return "VO_Spotting_VO_MED_tank";
                case RobotClass.NanoWalker: return "VO_Spotting_VO_MED_walker";
                case RobotClass.TeslaDrone: return "VO_Spotting_VO_TES_drone";
                case RobotClass.TeslaFlier: return "VO_Spotting_VO_TES_flier";
                case RobotClass.TeslaHover: return "VO_Spotting_VO_TES_hover";
                case RobotClass.TeslaCruiser: return "VO_Spotting_VO_TES_cruiser";
                case RobotClass.TeslaTank: return "VO_Spotting_VO_TES_tank";
                case RobotClass.TeslaWalker: return "VO_Spotting_VO_TES_walker";
                case RobotClass.ScoutRotor: return "VO_Spotting_VO_SCO_copter";
                case RobotClass.SMGRotor: return "VO_Spotting_VO_SMG_copter";
                case RobotClass.PlasmaRotor: return "VO_Spotting_VO_PLA_copter";
                case RobotClass.RailRotor: return "VO_Spotting_VO_RAI_copter";
                case RobotClass.NanoRotor: return "VO_Spotting_VO_MED_copter";
                case RobotClass.TeslaRotor: return "VO_Spotting_VO_TES_copter";
                case RobotClass.MegabotFlier: 
                case RobotClass.MegabotGround: return "VO_Spotting_VO_MEGABOT";
                default: return "VO_Spotting_VO_ENEMY";
            }
        }

        private float TimeDifference(float From, float To)
        {
            // Comes out negative when From lies in the future, as with the far-future spot times.
            return To - From;
        }

        private float TimeSinceLastFailedSpot()
        {
            return TimeDifference(_playerLastFailedSpotAttempt, GetCurrentTimestamp());
        }

        private float TimeSinceLastSpot()
        {
            return TimeDifference(_playerLastSpotAttempt, GetCurrentTimestamp());
        }

        private float GetCurrentTimestamp()
        {
            // All spot timings use seconds since the level loaded, so they restart from zero with
            // each level.
            return Time.timeSinceLevelLoad;
        }

        private class SpotData
        {
            public int playerID;
            public float spotTime;

            public SpotData(int pID, float ST)
            {
                playerID = pID;
                spotTime = ST;
            }
        }
    }

    /// <summary>
    /// Marker shown while the local player is spotted. It registers with the spot manager when
    /// injected and starts hidden.
    /// </summary>
    public class SpottedMarkerView : MonoBehaviour, IInitialize
    {
        [Inject]
        internal ISpotManager spotManager { private get; set; }
        [Inject]
        internal CubeJammerManager jammerManager { private get; set; }

        public UIPanel MarkerPanel;

        private float _lifeTime;
        private int _localPlayerId;

        public void OnDependenciesInjected()
        {
            spotManager.RegisterView(this);
            Hide();
        }

        public void Show(int localPlayerId)
        {
            _lifeTime = 0;
            _localPlayerId = localPlayerId;
            // Enabling the component makes Unity call Update again, which fades the marker.
            enabled = true;
            MarkerPanel.alpha = 1;
        }

        public void Hide()
        {
            _lifeTime = 0;
            MarkerPanel.alpha = 0;
            // Unity stops calling Update until Show enables the component again.
            enabled = false;
        }

        void Update()
        {
            // Example: with no reduction endDelay is 15, so at 7.5 s the alpha target is 0.5.
            // Alpha eases toward that target at ten times the frame time. Once the lifetime passes
            // endDelay, the marker hides and Update stops.
            float endDelay = 15f - jammerManager.GetSpottingReduction(_localPlayerId);
            float dt = TimeC.deltaTime;
            _lifeTime += dt;
            MarkerPanel.alpha = Mathf.Lerp(MarkerPanel.alpha, 1f - (_lifeTime / endDelay), 10f * dt);
            if (_lifeTime > endDelay)
            {
                MarkerPanel.alpha = 0f;
                enabled = false;
            }
        }
    }
}
