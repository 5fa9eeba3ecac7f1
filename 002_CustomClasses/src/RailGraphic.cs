/*
 * Holds one player machine's rail gun graphics state: the owner, how the owner relates to the
 * local player, the owner's rigidbody and raycast source, the registered guns, the gun currently
 * showing the targeting laser, and the parts of the laser object. The constructor resolves these
 * once from the containers, and SetLaserEffect re-caches the parts whenever a new laser object is
 * attached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Obsolete("Not used, replaced with RailStateGraphicsV2")]
sealed class RailGraphic
{
    public int ownerId { get; private set; }
    public bool isMe { get; private set; }
    public bool isOnMyTeam { get; private set; }

    public InternalRailGun gunWithEffect;

    public MeshRenderer laserRenderer { get; private set; }
    public ParticleSystem laserParticle { get; private set; }
    public Transform laserEffect;
    public Rigidbody rigidBody { get; private set; }

    public WeaponRaycast weaponRaycast { get; private set; }
    
    public List<InternalRailGun> playersGuns = new List<InternalRailGun>();
    
    public RailGraphic(int owner, RigidbodyDataContainer rigidbodyDataContainer, 
        WeaponRaycastContainer weaponRaycastContainer, PlayerTeamsContainer playerTeamsContainer,
        CustomClasses.Simulation.MachinesContainer machinesContainer)
    {
        ownerId = owner;
        isMe = playerTeamsContainer.IsMe(ownerId, TargetType.Player);
        isOnMyTeam = playerTeamsContainer.IsOnMyTeam(TargetType.Player, ownerId);
        rigidBody = rigidbodyDataContainer.GetRigidBodyData(TargetType.Player, owner);
        // Multiplayer games and owner 0 take the raycast of the owner's active machine from the
        // container. Otherwise the AIWeaponRaycast component on the owner's rigidbody object is
        // used.
        if(WorldSwitching.IsMultiplayer() || ownerId == 0)
            weaponRaycast = weaponRaycastContainer.GetWeaponRaycast(ownerId, machinesContainer.GetActiveMachineId(TargetType.Player, ownerId));            
        else
            weaponRaycast = rigidBody.gameObject.GetComponent<AIWeaponRaycast>();
    }

    public void SetLaserEffect(GameObject laserEffectObj)
    {
        laserEffect = laserEffectObj.transform;
        laserRenderer= laserEffectObj.GetComponentInChildren<MeshRenderer>();
        laserParticle = laserEffectObj.GetComponentInChildren<ParticleSystem>();
    }
}
