/*
 * Places a world-anchored marker above each repair zone the local player may use, cloning it from
 * a hidden template when RepairZoneManager reports a spawn. The markers are kept in a dictionary
 * keyed by zone id. While this object is enabled, every marker is ticked each frame, with an extra
 * periodic tick about every quarter second. Zone state events hide the marker of the zone the
 * player is inside and show it again when the player leaves.
 */
namespace CustomClasses.UI
{
    using CustomClasses.Simulation;
    using Framework.Tick;
    using Svelto.IoC;

    using System.Collections.Generic;
    using UnityEngine;

    internal class RepairZoneWorldHUD : HUDBehaviourBase, IInitialize, ITickable
    {
        [Inject]
        private HUDEngine hudEngine { get; set; }
        [Inject]
        private CameraHelper cameraHelper { get; set; }
        [Inject]
        private RepairZoneManager repairZoneManager {get; set;}

        [SerializeField]
        private RepairZoneWorldHUDElement _template = null;

        /// <summary>
        /// Level time of the next periodic tick; the first one happens once the level has run for
        /// one second.
        /// </summary>
        private float _nextPeriodicTick = 1.0F;

        private readonly Dictionary<int, RepairZoneWorldHUDElement> _perZoneHudDict = new Dictionary<int, RepairZoneWorldHUDElement>();

        /// <summary>
        /// Set true on injection, then follows OnEnable and OnDisable. Tick stays registered until
        /// OnDestroy and does nothing while this flag is false.
        /// </summary>
        private bool _isActive = false;

        public void OnDependenciesInjected()
        {
            _isActive = true;
            TickBehaviour.Instance.Add(this);

            _template.gameObject.SetActive(false);

            repairZoneManager.OnRepairZoneSpawned += OnRepairZoneSpawned;
            repairZoneManager.OnRepairZoneStateChanged += RepairZoneStateChanged;
        }

        private void OnDestroy()
        {
            TickBehaviour.Instance.Remove(this);
            repairZoneManager.OnRepairZoneSpawned -= OnRepairZoneSpawned;
            repairZoneManager.OnRepairZoneStateChanged -= RepairZoneStateChanged;
        }

        private void OnEnable()
        {
            _isActive = true;
        }

        private void OnDisable()
        {
            _isActive = false;
        }

        public void Tick(float deltaSec)
        {
            if (_isActive)
            {
                // Computed once before the loop, so every marker gets the periodic tick in the
                // same frame.
                var isPeriodicTick = _nextPeriodicTick < TimeC.timeSinceLevelLoad;
                foreach (var keyvalue in _perZoneHudDict)
                {
                    var zoneId = keyvalue.Key;
                    var hud = keyvalue.Value;

                    hud.OnTick(deltaSec);
                    if (isPeriodicTick)
                    {
                        hud.OnPeriodicTick();
                    }
                }

                if (isPeriodicTick)
                {
                    _nextPeriodicTick = TimeC.timeSinceLevelLoad + 0.25F;
                }
            }
        }

        private void CreateHudForZone(int zoneId, Vector3 worldPosition)
        {
            // The clone starts inactive like the template, so it is parented beside the template
            // and then activated.
            var instance = Instantiate(_template.gameObject) as GameObject;
            instance.transform.SetParent(_template.transform.parent);
            instance.SetActive(true);

            var worldPositionedHud = instance.GetComponent<WorldPositionedHUD>();
            if (worldPositionedHud != null)
            {
                worldPositionedHud.offset = worldPosition;
                worldPositionedHud.finalOffset2D = Vector3.up * 2.0F;
            }

            var zoneHud = instance.GetComponent<RepairZoneWorldHUDElement>();;
            zoneHud.Initialize(repairZoneManager, cameraHelper, zoneId, worldPositionedHud.offset);

            _perZoneHudDict[zoneId] = zoneHud;
        }

        private void OnRepairZoneSpawned(RepairZoneSpawn repairZoneSpawn)
        {
            // Zones with a team of -1 or below get a marker whatever the team. Other zones get one
            // only when their team equals the local player's.
            if (repairZoneSpawn.team <= -1 || repairZoneSpawn.team == LobbyClientUnity.GetMyTeam())
            {
                // The anchor sits half a unit above the top of the zone radius: a zone at height 2
                // with radius 3 is anchored at height 5.5.
                CreateHudForZone(
                    repairZoneSpawn.id,
                    repairZoneSpawn.position + (Vector3.up * repairZoneSpawn.radius) + (Vector3.up * 0.5F));
            }
        }

        private void RepairZoneStateChanged(InRepairZoneState newState, int repairZoneId)
        {
            RepairZoneWorldHUDElement hudElement;
            if (_perZoneHudDict.TryGetValue(repairZoneId, out hudElement))
            {
                // The marker is visible only while the player is not in that zone.
                hudElement.gameObject.SetActive(newState == InRepairZoneState.NotInZone);
            }
            else if(repairZoneId == -1)
            {
                // Update all zones:
                foreach (var value in _perZoneHudDict.Values)
                {
                    // Id -1 with no matching marker shows every marker again.
                    value.gameObject.SetActive(true);
                }
            }
        }
    }
}
