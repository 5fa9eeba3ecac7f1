/*
 * Drives an AI machine's firing and aiming. Each Tick counts down a start-up cooldown and clears
 * both fire inputs. Once the cooldown has gone below zero, ShootAt sets the fire input that
 * matches the weapon category, then aims through AimAt at a randomly jittered point. A fire input
 * therefore stays set only until the next Tick clears it.
 */
using System;
using UnityEngine;

internal sealed class AIShootingBehaviour
{
    private readonly Transform _thisTransform;
    private readonly MachineInputWrapperAI _inputWrapper;
    private readonly AIWeaponRaycast _weaponRaycast;
    private readonly float _tanAccuracyRange;
    private float shootingCooldown = 0f; //Simulation begins, view countdown
    private readonly WeaponCategory weaponCategory;
    public AIShootingBehaviour(Transform thisTransform, MachineInputWrapperAI inputWrapper, AIWeaponRaycast weaponRaycast, float shootWithinDegrees, WeaponCategory weaponCat)
    {
        _thisTransform = thisTransform;
        _inputWrapper = inputWrapper;
        _weaponRaycast = weaponRaycast;
        // Stored as a tangent so ShootAt can scale it by distance. For example, 5 degrees gives
        // about 0.0875, so a target 100 units away can be offset by up to about 8.75 units on each
        // axis.
        _tanAccuracyRange = Mathf.Tan(shootWithinDegrees * Mathf.Deg2Rad);
        shootingCooldown = 2.25f;
        weaponCategory = weaponCat;
    }

    public void Tick(float deltaTime)
    {
        if(shootingCooldown >= 0 )
            shootingCooldown -= deltaTime;

        _inputWrapper.fire1 = 0.0f;
        _inputWrapper.fire2 = 0.0f;
    }

    public void ShootAt(Vector3 targetPos)
    {
        if (shootingCooldown < 0)
        {
            if (weaponCategory == WeaponCategory.NanoBeam)
            {
                _inputWrapper.fire2 = 1.0f;
            }
            else
            {
                _inputWrapper.fire1 = 1.0f;
            }
        }

        float distance = Vector3.Distance(targetPos, _thisTransform.position);
        float maxOffset = distance * _tanAccuracyRange;
        if (distance > 0)
            targetPos += new Vector3(UnityEngine.Random.Range(-maxOffset, maxOffset), UnityEngine.Random.Range(-maxOffset, maxOffset), UnityEngine.Random.Range(-maxOffset, maxOffset));

        AimAt(targetPos);
    }

    public void AimAt(Vector3 targetPos)
    {
        _weaponRaycast.aimPoint = targetPos;
        _weaponRaycast.targetPoint = targetPos;
    }
}
