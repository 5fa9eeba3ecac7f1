/*
 * Holds two commands. SetRepairZoneCooldownCommand passes a zone id and cooldown time to
 * RepairZoneManager. SpawnRepairZonesCommand builds the repair-zone HUD once and sets the damage
 * interruption time. It then instantiates, colours, rotates, places and scales one prefab per
 * zone, notifying the manager for each.
 */
using CustomClasses.Simulation;
using Svelto.Command;
using Svelto.IoC;
using System;

namespace CustomClasses
{
    /// <summary>
    /// Sets the next time a repair zone will be reactivated for use.
    /// Data comes from server.
    /// </summary>
    internal sealed class SetRepairZoneCooldownCommand : ICommand, IInjectableCommand
    {
        [Inject(optional: true)]
        private RepairZoneManager repairZoneManager { get; set; }

        private RepairZoneCooldownDependency _dependency;

        public ICommand Inject<T>(T dependency)
        {
            // A dependency of another type leaves _dependency null, and Execute then throws.
            _dependency = dependency as RepairZoneCooldownDependency;
            return this;
        }

        public void Execute()
        {
            repairZoneManager.SetCooldown(_dependency.zoneId, _dependency.netCooldownTime);
        }
    }

    /// <summary>
    /// Spawns all the repair zones on the level.
    /// Data comes from server.
    /// </summary>
    internal sealed class SpawnRepairZonesCommand : ICommand, IInjectableCommand
    {
        internal RepairZoneSpawnDataDependency _dependency;

        [Inject(optional: true)]
        private HUDEngine hudEngine { get; set; }

        [Inject(optional: true)]
        private RepairZoneManager repairZoneManager { get; set; }

        /// <summary>
        /// Per command instance: the HUD is built on the first Execute only, and a failed build is
        /// logged but not retried.
        /// </summary>
        private bool _hudSpawned;

        public ICommand Inject<T>(T dependency)
        {
            _dependency = dependency as RepairZoneSpawnDataDependency;
            return this;
        }

        public void Execute()
        {
            if (!_hudSpawned)
            {
                Utility.Console.Log("Creating repair zone HUD");
                _hudSpawned = true;
                try
                {
                    hudEngine.BuildGameObjectHUD(AssetBundleContainer.LoadGameObject("HUD_RepairZoneInside", "CustomUI"), persistant: true);
                    hudEngine.BuildGameObjectHUD(AssetBundleContainer.LoadGameObject("HUD_RepairZones"      , "CustomUI"), persistant: true);
                }
                catch (Exception ex)
                {
                    Utility.Console.LogError(ex);
                }
            }

            repairZoneManager.SetInterruptionTime(_dependency.damageInterruptionTime);

            Utility.Console.Log($"Spawning repair zones. Amount: {_dependency.repairZones.Length}");
            foreach (RepairZoneSpawn zone in _dependency.repairZones)
            {
                try
                {
                    UnityEngine.GameObject obj = UnityEngine.Object.Instantiate(AssetBundleContainer.LoadGameObject(zone.prefabName, "DynamicEntities")) as UnityEngine.GameObject;
                    // Negative teams get no team colours; the first argument is true when the
                    // zone's team differs from the local player's.
                    if (zone.team >= 0)
                    {
                        TeamColourUtility.SetRobotTeamColors(LobbyClientUnity.me.teamId != zone.team, obj, zone.team);
                    }

                    // Seeding from the position hash makes the yaw depend only on the position, so
                    // the same spot gets the same rotation each time.
                    int objRotationSeed = zone.position.GetHashCode();
                    System.Random random = new System.Random(objRotationSeed);
                    obj.transform.eulerAngles = new UnityEngine.Vector3(0, (float)(random.NextDouble() * 360f), 0);
                    obj.transform.position = zone.position;
                    // Scale is the diameter: radius 5 gives a uniform scale of 10.
                    obj.transform.localScale = UnityEngine.Vector3.one * zone.radius * 2f;
                }
                catch (Exception ex)
                {
                    Utility.Console.LogError(ex);
                }

                // The manager is notified for every zone, even one whose instantiation threw.
                repairZoneManager.InvokeRepairZoneSpawned(zone);
            }
        }
    }
}
