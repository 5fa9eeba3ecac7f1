/*
 * Shows at most one targeting laser per player machine, on one of that machine's charged rail
 * guns, and keeps it aimed each tick. Guns register under a key combining player and machine, and
 * a RailGraphic is created on first use. SetRailState moves the laser to another charged gun when
 * the showing gun leaves the charged state. InitRailStateGraphics must run first to set the
 * prefabs and fill the pool; the camera is captured when the first player robot is built, and a
 * player's entries are dropped when it spawns out.
 */
using System;
using System.Collections.Generic;
using Framework.Tick;
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;
using Utility;

[Obsolete("Not used, replaced with RailStateGraphicsV2")]
sealed class RailStateGraphics : ITickable, IWaitForFrameworkInitialization
{
    [Inject(true)] public MachineSpawnDispatcher spawnDispatcher { private get; set; }
    [Inject(true)] public MachineRootContainer machineRootContainer { private get; set; }
    [Inject(true)] public RigidbodyDataContainer rigidbodyDataContainer { private get; set; }
    [Inject(true)] public WeaponRaycastContainer weaponRaycastContainer { private get; set; }
    [Inject(true)] public PlayerTeamsContainer playerTeamsContainer { private get; set; }
    [Inject(true)] public LivePlayersContainer livePlayerContainer { private get; set; }
    [Inject(true)] public NetworkMachineManager machineManager { private get; set; }
    [Inject(true)] public GameObjectPool gameObjectPool { private get; set; }
    [Inject(true)] public PlayerMachineBuiltListener playerMachineBuilt { private get; set; }
    [Inject(true)] public CustomClasses.Simulation.MachinesContainer machinesContainer { private get; set; }

    /// <summary>
    /// Keyed by the combined player and machine key, with one RailGraphic per player machine.
    /// </summary>
    private Dictionary<int, RailGraphic> _perLookupRailGraphics = new Dictionary<int, RailGraphic>();

    private GameObject _targetingLaserPrefabMe;
    private GameObject _targetingLaserPrefabOtherPlayer;
    private GameObject _targetingLaserPrefabOtherTeam;
    private float _laserLength = 1f;
    private Transform camTransform;
    Vector3 _drivingSeatOffset;
    Transform _camera;

    public void OnFrameworkInitialized()
    {
        spawnDispatcher.onAfterSpawnedOut += OnSpawnedOut;
    }

    private void OnSpawnedOut(SpawnOutParamaters data)
    {
        // Removes the entry for each machine index of the player, so a later RegisterWeapon
        // creates a fresh RailGraphic.
        int machineCount = CustomClasses.Simulation.MachinesContainer.GetMachineCount(TargetType.Player, data.playerId);
        for(int machineIndex = 0; machineIndex < machineCount; ++machineIndex)
        {
            int key = LookupKey.GetCombinedKeyPlayer(data.playerId, machineIndex);
            if (_perLookupRailGraphics.ContainsKey(key))
            {
                _perLookupRailGraphics.Remove(key);
            }
        }
    }

    public void InitRailStateGraphics(
        GameObject targetingLaserPrefabMe,
        GameObject targetingLaserPrefabOtherPlayer,
        GameObject targetingLaserPrefabOtherTeam,
        float laserLength,
        Vector3 drivingSeatOffset)
    {
        _targetingLaserPrefabMe = targetingLaserPrefabMe;
        _targetingLaserPrefabOtherPlayer = targetingLaserPrefabOtherPlayer;
        _targetingLaserPrefabOtherTeam = targetingLaserPrefabOtherTeam;
        _laserLength = laserLength;
        _drivingSeatOffset = drivingSeatOffset;
        // Pools one laser for the local player and four each for other allies and enemies; each
        // pooled object starts inactive, with an AutoRecycleBehaviour tied to this pool.
        gameObjectPool.Preallocate(_targetingLaserPrefabMe, 1, AddRecycleOnInitWOParticles);
        gameObjectPool.Preallocate(_targetingLaserPrefabOtherPlayer, 4, AddRecycleOnInitWOParticles);
        gameObjectPool.Preallocate(_targetingLaserPrefabOtherTeam, 4, AddRecycleOnInitWOParticles);
        playerMachineBuilt.OnPlayerRobotBuilt += InitCamera;
    }

    private void InitCamera(GameObject obj, MachineInfo machineInfo, bool primaryMachine)
    {
        _camera = Camera.main.GetComponent<Transform>();
        // Unsubscribes itself so the camera is captured only once, from the first robot built.
        playerMachineBuilt.OnPlayerRobotBuilt -= InitCamera;
    }

    private void AddRecycleOnInitWOParticles(GameObject go)
    {
        go.SetActive(false);
        var rec = go.AddComponent<AutoRecycleBehaviour>();
        rec.SetPool(gameObjectPool);
    }

    public void RegisterWeapon(InternalRailGun gun, int playerId, int machineId)
    {
        int key = LookupKey.GetCombinedKeyPlayer(playerId, machineId);

        if (!_perLookupRailGraphics.ContainsKey(key))
        {
            // The first gun for this key builds the RailGraphic, which resolves the team relation,
            // rigidbody and raycast source at this moment.
            _perLookupRailGraphics[key] = new RailGraphic(playerId, rigidbodyDataContainer, weaponRaycastContainer, playerTeamsContainer, machinesContainer);
        }

        _perLookupRailGraphics[key].playersGuns.Add(gun);
    }

    public void UnregisterWeapon(InternalRailGun gun, int playerId, int machineId)
    {
        int key = LookupKey.GetCombinedKeyPlayer(playerId, machineId);
        _perLookupRailGraphics[key].playersGuns.Remove(gun);

        // If the removed gun was showing the laser, it is treated as going idle, so the laser
        // hides and passes to another charged gun.
        if (gun == _perLookupRailGraphics[key].gunWithEffect)
        {
            SetRailState(Simulation.RailGunWeaponManager.RailGunState.Idle, gun, playerId);
        }
    }
    
    public void SetRailState(Simulation.RailGunWeaponManager.RailGunState state, InternalRailGun gun, int playerId)
    {
        // The key comes from the player's active machine; if no entry is registered for it, the
        // call does nothing.
        int key = LookupKey.GetCombinedKeyPlayer(playerId, machinesContainer.GetActiveMachineId(TargetType.Player, playerId));

        if (_perLookupRailGraphics.ContainsKey(key) == false)
        {
            return;
        }

        RailGraphic railGraphic = _perLookupRailGraphics[key];

        // Charged shows the laser only if no gun on this machine shows it yet, so the first
        // charged gun keeps it. Any other state matters only if this gun owns the laser, which is
        // then hidden and moved to the next charged gun, if there is one.
        if (state == Simulation.RailGunWeaponManager.RailGunState.Charged)
        {
            if (railGraphic.gunWithEffect == null)
            {
                ShowLaserOnGun(gun, ref railGraphic);
            }
        }
        else if (railGraphic.gunWithEffect == gun)
        {
            HideLaserOnGun(railGraphic);
            InternalRailGun chargedGun = GetNextGun(railGraphic, gun);

            if (chargedGun != null)
            {
                ShowLaserOnGun(chargedGun, ref railGraphic);
            }
        }
    }

    public void ShowLaserEffect(int playerId, InternalRailGun railGun)
    {
        int key = LookupKey.GetCombinedKeyPlayer(playerId, machinesContainer.GetActiveMachineId(TargetType.Player, playerId));

        RailGraphic railGraphic;
        if (_perLookupRailGraphics.TryGetValue(key, out railGraphic))
        {
            if (railGraphic.gunWithEffect == null)
            {
                ShowLaserOnGun(railGun, ref railGraphic);
            }
        }
    }

    public void HideLaserEffect(int playerId)
    {
        int key = LookupKey.GetCombinedKeyPlayer(playerId, machinesContainer.GetActiveMachineId(TargetType.Player, playerId));

        RailGraphic railGraphic;
        if (_perLookupRailGraphics.TryGetValue(key, out railGraphic))
        {
            HideLaserOnGun(railGraphic);
        }
    }
    
    private void ShowLaserOnGun(InternalRailGun gun, ref RailGraphic graphic)
    {
        graphic.gunWithEffect = gun;

        // The local player gets its own prefab, enemies get the other-team prefab, and allies get
        // the other-player prefab.
        GameObject prefab = graphic.isMe 
            ? _targetingLaserPrefabMe 
            : !graphic.isOnMyTeam
            ? _targetingLaserPrefabOtherTeam
            : _targetingLaserPrefabOtherPlayer;

        // Activates a pooled laser and caches its transform, renderer and particle on the graphic.
        GameObject laserObj = gameObjectPool.Use(prefab, null, AddRecycleOnInitWOParticles);
        laserObj.SetActive(true);

        graphic.SetLaserEffect(laserObj);
    }

    private void HideLaserOnGun(RailGraphic graphic)
    {
        graphic.gunWithEffect = null;

        // The laser object is only deactivated here, and the null check lets hiding run when no
        // laser is attached.
        if (graphic.laserEffect != null)
        {
            graphic.laserEffect.gameObject.SetActive(false);
            graphic.laserEffect = null;
        }
    }

    private InternalRailGun GetNextGun(RailGraphic graphic, InternalRailGun inactiveGun)
    {
        // Returns the first registered gun, in registration order, that is charged and is not the
        // one going idle, or null if there is none.
        for (int i = 0; i < graphic.playersGuns.Count; i++)
        {
            if (graphic.playersGuns[i] != inactiveGun && graphic.playersGuns[i].railGunState == Simulation.RailGunWeaponManager.RailGunState.Charged)
            {
                return graphic.playersGuns[i];
            }
        }

        return null;
    }

    public void Tick(float deltaTime)
    {
        // Each laser with a live owner and an assigned gun is re-aimed and its length-based
        // texture offset is set; otherwise it is hidden, e.g. after the owner dies.
        foreach (var r in _perLookupRailGraphics)
        {
            if (r.Value.laserEffect != null)
            {
                if (livePlayerContainer.IsPlayerAlive(TargetType.Player, r.Value.ownerId) &&
                    r.Value.gunWithEffect != null)
                {
                    Vector3 muzzlePos = r.Value.gunWithEffect.GetMuzzlePosition();
                    Vector3 aimPos = LookAtAimPoint(r.Value);

                    float distance = Vector3.Distance(aimPos, muzzlePos);

                    SetRenderSize(r.Value, distance);
                }
                else
                {
                    HideLaserOnGun(r.Value);
                }
            }
        }
    }

    private Vector3 LookAtAimPoint(RailGraphic railGraphic)
    {
        if (railGraphic.isMe)
        {
            return LookAtMyAimPoint(railGraphic);
        }

        return LookAtOtherPlayerAimPoint(railGraphic);
    }

    private Vector3 LookAtMyAimPoint(RailGraphic railGraphic)
    {
        var muzzlePos = railGraphic.gunWithEffect.GetMuzzlePosition();
        var aimDir = railGraphic.gunWithEffect.GetFiringDirection();

        // For the local player, the laser point comes from a weapon raycast from the gun's muzzle
        // along its firing direction, up to its max range.
        var ray = new WeaponRaycastUtility.Ray
        {
            startPosition = railGraphic.gunWithEffect.GetRayPosition(muzzlePos),
            direction = aimDir,
            range = railGraphic.gunWithEffect.GetMaxRange()
        };

        var parameters = new WeaponRaycastUtility.Parameters
        {
            machineRootContainer = machineRootContainer,
            playerTeamsContainer = playerTeamsContainer,
            machineManager = machineManager,
            fusionShieldTag = !railGraphic.isOnMyTeam ? WeaponRaycastUtility.ALLY_FUSION_SHIELD_TAG : WeaponRaycastUtility.ENEMY_FUSION_SHIELD_TAG,
            shooterId = playerTeamsContainer.localPlayerId
        };

        WeaponRaycastUtility.HitResult result = new WeaponRaycastUtility.HitResult
        {
            normal = Vector3.up
        };
        var hit = WeaponRaycastUtility.RaycastWeaponHit(ray, parameters, ref result);
        // The impact particle renders only when the ray hit something, but the laser is placed at
        // result.hitPoint either way.
        railGraphic.laserParticle.renderer.enabled = hit;

        var p = result.hitPoint;
        railGraphic.laserEffect.position = p;
        railGraphic.laserEffect.up = result.normal;

        return p;
    }

    private Vector3 LookAtOtherPlayerAimPoint(RailGraphic railGraphic)
    {
        try
        {
            // Other players use their raycast's target point and face the laser toward the
            // shooter's driving seat (centre of mass plus _drivingSeatOffset), with the camera
            // direction as up.
            var p = railGraphic.weaponRaycast.targetPoint;
            railGraphic.laserEffect.position = p;

            Vector3 lookAtVector = _camera.position - railGraphic.laserEffect.position;
            Vector3 drivingSeat = railGraphic.rigidBody.worldCenterOfMass + _drivingSeatOffset;
            railGraphic.laserEffect.LookAt(drivingSeat, lookAtVector);

            return p;
        }
        catch (Exception ex)
        {
            Utility.Console.LogError("LookAtOtherPlayerAimPoint error!!");
            Utility.Console.LogError(string.Format("  railGraphic: {0}", railGraphic));
            Utility.Console.LogError(string.Format("  railGraphic.weaponRaycast: {0}", railGraphic.weaponRaycast));
            Utility.Console.LogError(string.Format("  railGraphic.laserEffect: {0}", railGraphic.laserEffect));
            Utility.Console.LogError(string.Format("  _camera: {0}", _camera));
            Debug.LogError(ex);
        }

        return Vector3.zero;
    }

    private void SetRenderSize(RailGraphic railGraphic, float distance)
    {
        // Only other players' lasers get this. The texture offset runs from -1 at distance 0 to 0
        // at twice _laserLength and beyond, e.g. a length of 5 and a distance of 5 give -0.5.
        if (railGraphic.isMe == false)
        {
            railGraphic.laserRenderer.enabled = true;
            float fraction = 1f;

            if (distance < _laserLength * 2f)
            {
                fraction = distance / (_laserLength * 2f);
            }

            var offset = fraction - 1;
            if (railGraphic.laserRenderer.material != null)
            {
                railGraphic.laserRenderer.material.mainTextureOffset = new Vector2(0f, offset);
            }
        }
    }
}
