/*
 * Keeps, per player id, the registered rail guns and one RailLaserGraphic. On each late tick it
 * decides whether that player's laser shows and which gun drives it. RegisterWeapon creates both
 * entries on first use and UnRegisterWeapon removes a gun. A spawn-out event drops both entries
 * and destroys the graphic. InitRailStateGraphics supplies the three laser prefabs that
 * StartLaserGraphic takes from the pool. Show and Hide run only when a player's decision changes,
 * and UpdateRender runs on every tick while the laser shows.
 */
using Framework.Tick;
using static Simulation.RailGunWeaponManager;
using Svelto.Context;
using Svelto.IoC;
using System.Collections.Generic;
using UnityEngine;

namespace CustomClasses
{
    internal class RailStateGraphicsV2 : ILateTickable, IWaitForFrameworkInitialization, IInitialize
    {
        [Inject(optional: true)]
        private GameObjectPool gameObjectPool { get; set; }

        [Inject(optional: true)]
        private LivePlayersContainer livePlayersContainer { get; set; }

        [Inject(optional: true)]
        private PlayerTeamsContainer teamsContainer { get; set; }

        [Inject(optional: true)]
        private MachineSpawnDispatcher spawnDispatcher { get; set; }

        [Inject(optional: true)]
        private WeaponRaycastContainer weaponRaycastContainer { get; set; }

        [Inject(optional: true)]
        private MachineRootContainer machineRootContainer { get; set; }

        [Inject(optional: true)]
        private DrivingSeatsContainer drivingSeatsContainer { get; set; }

        [Inject(optional: true)]
        private NetworkMachineManager machineManager { get; set; }



        /// <summary>
        /// Me supplies the local player's dot, Ally the beam for teammates, and Enemy the beam for
        /// enemies and also the local player's own beam.
        /// </summary>
        private GameObject _targetingLaserPrefabMe;
        private GameObject _targetingLaserPrefabAlly;
        private GameObject _targetingLaserPrefabEnemy;

        private float _laserLength;

        /// <summary>
        /// Set once framework initialisation completes; in replays lasers follow charge state and
        /// keep updating with a zero delta.
        /// </summary>
        bool _isReplay;

        private Dictionary<int, List<InternalRailGun>> _perPlayerRailGuns = new Dictionary<int, List<InternalRailGun>>();
        private Dictionary<int, RailLaserGraphic>      _perPlayerLaserGraphics = new Dictionary<int, RailLaserGraphic>();

        public void OnDependenciesInjected()
        {
            // Spawn-out cleanup relies on this subscription.
            spawnDispatcher.onAfterSpawnedOut += OnPlayerSpawnOut;
        }

        public void OnFrameworkInitialized()
        {
            _isReplay = WorldSwitching.GetGameState() == GameState.SimulationReplay;
        }

        private void OnPlayerSpawnOut(SpawnOutParamaters data)
        {
            // A later RegisterWeapon for this player starts again with a new list and graphic.
            if (_perPlayerRailGuns.ContainsKey(data.playerId))
            {
                _perPlayerRailGuns.Remove(data.playerId);
            }
            if (_perPlayerLaserGraphics.TryGetValue(data.playerId, out RailLaserGraphic graphic))
            {
                graphic.Destroy();
                _perPlayerLaserGraphics.Remove(data.playerId);
            }
        }

        public void LateTick(float deltaSec)
        {
            // Outside replays, a zero delta skips all updates and leaves lasers as they are.
            if (deltaSec == 0 && !_isReplay)
            {
                return;
            }

            foreach (var playerLaser in _perPlayerRailGuns)
            {
                UpdatePlayerRailguns(playerLaser.Key, playerLaser.Value);
            }
        }

        private void UpdatePlayerRailguns(int playerId, List<InternalRailGun> playerRailGuns)
        {
            // A player with guns but no graphic is skipped with a warning.
            if (!_perPlayerLaserGraphics.TryGetValue(playerId, out RailLaserGraphic laserGraphic))
            {
                Utility.Console.LogWarning($"RailLaserGraphic not found for player {playerId} while updating their rail guns");
                return;
            }

            bool shouldDisplayLaser = false;
            InternalRailGun firstChargedWeapon = null;

            // Dead players show no laser, because the default false decision hides it.
            if (!livePlayersContainer.IsPlayerDead(TargetType.Player, playerId))
            {
                foreach (var railweapon in playerRailGuns)
                {
                    if (ReferenceEquals(railweapon, null))
                    {
                        continue;
                    }
                    bool displayLaser = railweapon.isFirstChargedWeapon;
                    // The gun's isFirstChargedWeapon flag picks it first; in replays, and for
                    // other players in multiplayer, a gun in the Charged state also counts.
                    // Example: another player whose guns are [not charged, Charged], neither
                    // flagged, shows the laser from the second gun.
                    if (!displayLaser && (_isReplay || (!teamsContainer.IsMe(playerId, TargetType.Player) && WorldSwitching.IsMultiplayer())))
                    {
                        displayLaser = railweapon.railGunState == RailGunState.Charged;
                    }

                    if (displayLaser)
                    {
                        shouldDisplayLaser = true;
                        firstChargedWeapon = railweapon;
                        break;
                    }
                }
            }

            // previouslyShown starts false, so the first true decision calls StartLaserGraphic and
            // a later false one calls Hide.
            if (laserGraphic.previouslyShown != shouldDisplayLaser)
            {
                laserGraphic.previouslyShown = shouldDisplayLaser;

                if (shouldDisplayLaser)
                {
                    StartLaserGraphic(laserGraphic, playerId);
                }
                else
                {
                    laserGraphic.Hide();
                }
            }

            // Runs on every tick while shown, so the beam follows the chosen gun.
            if (shouldDisplayLaser)
            {
                laserGraphic.UpdateRender(_laserLength, firstChargedWeapon);
            }
        }

        private void StartLaserGraphic(RailLaserGraphic laserGraphic, int playerId)
        {
            // Display logic START
            if (laserGraphic.isLocalPlayer)
            {
                // With the beam enabled in config, the local player gets an enemy-prefab beam plus
                // the Me dot; otherwise only the dot.
                if (Config.Current.Misc.LaserRailPointer.RenderLaserBeamForLocalPlayer)
                    laserGraphic.Show(
                       gameObjectPool.Use(_targetingLaserPrefabEnemy, null, AddRecycleOnInitWOParticles),
                       gameObjectPool.Use(_targetingLaserPrefabMe,    null, AddRecycleOnInitWOParticles));
                else
                    laserGraphic.Show(
                        null,
                        gameObjectPool.Use(_targetingLaserPrefabMe, null, AddRecycleOnInitWOParticles));

                // The light needs its config flag and a quality level of 4 or higher; it is
                // attached after Show so the dot already exists.
                if (Config.Current.Misc.LaserRailPointer.ShowLaserLightForLocalPlayer && QualitySettingsUtility.qualityLevel >= 4)
                {
                    laserGraphic.AttachLight();
                }
            }
            else
            {
                // Other players get only a beam, ally or enemy by team, and no dot.
                if (teamsContainer.IsOnMyTeam(TargetType.Player, playerId))
                {
                    laserGraphic.Show(
                        gameObjectPool.Use(_targetingLaserPrefabAlly, null, AddRecycleOnInitWOParticles),
                       null);
                }
                else
                {
                    laserGraphic.Show(
                        gameObjectPool.Use(_targetingLaserPrefabEnemy, null, AddRecycleOnInitWOParticles),
                       null);
                }
            }
            // Display logic END
        }

        public void RegisterWeapon(InternalRailGun gun, int playerId)
        {
            if (!_perPlayerRailGuns.TryGetValue(playerId, out List<InternalRailGun> playerRailGuns))
            {
                playerRailGuns = new List<InternalRailGun>();
                _perPlayerRailGuns[playerId] = playerRailGuns;
            }
            if (!_perPlayerLaserGraphics.ContainsKey(playerId))
            {
                Utility.Console.Log($"create RailLaserGraphic for player {playerId}");
                // isLocalPlayer is fixed here from IsMe and stays the same for the graphic's life.
                _perPlayerLaserGraphics[playerId] = new RailLaserGraphic(playerId, teamsContainer.IsMe(playerId, TargetType.Player), weaponRaycastContainer, machineRootContainer, drivingSeatsContainer, teamsContainer, machineManager);
            }

            // A gun registered twice is stored once.
            if (!playerRailGuns.Contains(gun))
            {
                playerRailGuns.Add(gun);
            }

        }

        public void UnRegisterWeapon(InternalRailGun gun, int playerId)
        {
            if (!_perPlayerRailGuns.TryGetValue(playerId, out List<InternalRailGun> playerRailguns))
            {
                return; // ??? no railguns found?
            }
            // The player's list and graphic stay even when empty, so the next tick hides the laser
            // once no gun remains.
            if (playerRailguns.Contains(gun))
            {
                playerRailguns.Remove(gun);
            }
        }

        public void InitRailStateGraphics(GameObject targetingLaserPrefabMe, GameObject targetingLaserPrefabOtherPlayer, GameObject targetingLaserPrefabOtherTeam, float laserLength, Vector3 drivingSeatOffset)
        {
            _targetingLaserPrefabMe = targetingLaserPrefabMe;
            _targetingLaserPrefabAlly = targetingLaserPrefabOtherPlayer;
            _targetingLaserPrefabEnemy = targetingLaserPrefabOtherTeam;

            _laserLength = laserLength;

            // Preallocates one Me copy and five each of the ally and enemy beams.
            gameObjectPool.Preallocate(_targetingLaserPrefabMe, 1, AddRecycleOnInitWOParticles);
            gameObjectPool.Preallocate(_targetingLaserPrefabAlly, 5, AddRecycleOnInitWOParticles);
            gameObjectPool.Preallocate(_targetingLaserPrefabEnemy, 5, AddRecycleOnInitWOParticles);
        }

        private void AddRecycleOnInitWOParticles(GameObject go)
        {
            // Each pooled copy starts inactive and gets an AutoRecycleBehaviour bound to this
            // pool.
            go.SetActive(false);

            AutoRecycleBehaviour autoRecycle = go.AddComponent<AutoRecycleBehaviour>();
            autoRecycle.SetPool(gameObjectPool);
        }
    }
}
