using System;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// Plays on this client the shots other players' weapons made, as the server reports them. The
    /// weapon is found from the shooter and its grid position; Tesla rams and healing beams are
    /// told through their events, the other weapons play their hit effect directly.
    /// </summary>
    internal sealed class RemoteClientWeaponFire
    {
        public event Action<InternalTeslaRam, Vector3, TargetType> OnRemoteTeslaRamActivated = delegate { };
        public event Action<InternalNanoBeam, NanoBeamState, Vector3, Vector3, int> OnNanoBeamFired = delegate { };

        [Inject(true)] internal WeaponListUtility weaponListUtility { private get; set; }
        [Inject(true)] internal RigidbodyDataContainer rigidbodyDataContainer { private get; set; }
        [Inject(true)] internal NetworkMachineManager machineManager { private get; set; }
        [Inject(true)] internal CameraHelper camHelper { private get; set; }

        /// <summary>
        /// hitCube is the first cube the shot hit; the effect plays at that cube, moved by
        /// hitEffectOffset.
        /// </summary>
        public void FireRemoteClientWeapons(TargetType targetType, HitCubeInfo hitCube, bool hitSelf, Byte3 weaponGridKey, int shooterId, int shooterMachineId, Vector3 hitEffectOffset)
        {
            GameObject weaponObject = weaponListUtility.GetWeaponGameObject(weaponGridKey, shooterId);
            if (weaponObject == null)
                return;

            Rigidbody hitRigidbody = rigidbodyDataContainer.GetRigidBodyData(targetType, hitCube.machineOwner);
            Vector3 cubePosition = GridScaleUtility.GetCubeWorldPosition(hitCube.gridLoc, hitRigidbody, targetType);
            Vector3 hitPosition = cubePosition + hitEffectOffset;

            CubeTeslaRam teslaRam = weaponListUtility.GetComponentFromWeapon<CubeTeslaRam>(weaponObject);
            if (teslaRam != null)
            {
                OnRemoteTeslaRamActivated(teslaRam.internalTeslaRam, hitPosition, targetType);
                return;
            }

            BaseWeapon baseWeapon = weaponListUtility.GetComponentFromWeapon<BaseWeapon>(weaponObject);
            if (baseWeapon == null)
                return;

            InstantiatedCube hitCubeInstance = null;
            IMachineMap machineMap = machineManager.GetMachineMap(targetType, hitCube.machineOwner);
            if (machineMap != null)
            {
                MachineCell cell = machineMap.GetCellAt(hitCube.gridLoc);
                if (cell != null)
                    hitCubeInstance = cell.info;
            }

            Vector3 toTarget = hitPosition - baseWeapon.weapon._VerticalTransform.position;
            Vector3 normal = -toTarget.normalized;
            float distance = camHelper.GetDistanceFromMachine(TargetType.Player, shooterId, true);

            InternalInstantProjectileWeapon instantWeapon = baseWeapon.weapon as InternalInstantProjectileWeapon;
            if (instantWeapon != null)
            {
                instantWeapon.PerformFireEffect(targetType, true, hitSelf, normal, toTarget, toTarget.magnitude, false, false, hitCubeInstance, distance);
                return;
            }

            InternalRailGun railGun = baseWeapon.weapon as InternalRailGun;
            if (railGun != null)
            {
                railGun.PerformFireEffect(true, true, hitSelf, normal, toTarget, false, hitCubeInstance, targetType, distance);
                return;
            }

            InternalPlasmaCannon plasmaCannon = baseWeapon.weapon as InternalPlasmaCannon;
            if (plasmaCannon != null)
                plasmaCannon.PerformExplosionEffect(hitPosition, cubePosition, normal, !hitCube.destroyed, hitSelf, hitCubeInstance, targetType, distance);
        }

        /// <summary>
        /// aimTarget is the id of the player the beam locks on to, or int.MinValue for none.
        /// </summary>
        public void FireMissRemoteClientNanoBeam(Byte3 weaponGridKey, int shooterId, NanoBeamState state, Vector3 aimPoint, Vector3 hitPoint, int aimTarget)
        {
            GameObject weaponObject = weaponListUtility.GetWeaponGameObject(weaponGridKey, shooterId);
            if (weaponObject == null)
                return;

            BaseWeapon baseWeapon = weaponListUtility.GetComponentFromWeapon<BaseWeapon>(weaponObject);
            InternalNanoBeam nanoBeam = baseWeapon != null ? baseWeapon.weapon as InternalNanoBeam : null;
            if (nanoBeam != null)
                OnNanoBeamFired(nanoBeam, state, aimPoint, hitPoint, aimTarget);
        }
    }
}
