/*
 * Plays the client-side visual effect of a shot described by a FireMissDependency. Inject must run
 * before Execute to supply that dependency. Execute then finds the shooter's weapon object by grid
 * key, resolves the machine and measures the distance from the camera. It then calls the fire or
 * explosion effect that matches the weapon category.
 */
using Svelto.Command;
using UnityEngine;
using Svelto.IoC;
using CustomClasses.ReplaySystem;

sealed class FireMissClientCommand : ICommand, IInjectableCommand
{
    public ICommand Inject<T>(T dependency)
    {
        // The as cast leaves _dependency null when the argument is of another type.
        _dependency = dependency as FireMissDependency;
        return this;
    }

    public void Execute()
    {
        GameObject weaponGridPlayer = weaponListUtility.GetWeaponGameObject(_dependency.weaponGridKey, _dependency.shooter);

        if (WeaponIsDestroyed(weaponGridPlayer))
            return; // dunno why this happens but... lets just not fire.

        int simMachineId;
        // A machine id of -1 means none was supplied, so the shooter's currently active player
        // machine is used.
        if (_dependency.machineId == -1)
            simMachineId = machinesContainer.GetActiveMachineId(TargetType.Player, _dependency.shooter);
        else
            simMachineId = _dependency.machineId;

        BaseWeapon internalBaseWeapon = weaponListUtility.GetComponentFromWeapon<BaseWeapon>(weaponGridPlayer);
        InstantiatedWeapon gridWeapon = weaponsContainer.GetWeapons(_dependency.shooter, simMachineId)[_dependency.weaponGridKey.GridKey()];

        // Vector from the weapon's vertical transform to the hit point. Its direction and, for
        // lasers, its magnitude describe the shot.
        Vector3 normalVector = _dependency.hitPoint - internalBaseWeapon.weapon._VerticalTransform.position;

        float distance;
        try
        {
            distance = camHelper.GetDistanceFromMachine(TargetType.Player, _dependency.shooter, true);
        }
        catch (System.Exception e)
        {
            distance = 0;
            Debug.LogException(e);
        }

        // Weapon categories not listed here play no effect.
        switch (gridWeapon.weaponType)
        {
            case WeaponCategory.LaserCannon:
                ((InternalInstantProjectileWeapon)internalBaseWeapon.weapon).PerformFireEffect(
                    _dependency.targetType, _dependency.hit, _dependency.hitSelf,
                    _dependency.normal, normalVector, normalVector.magnitude, false, false, null, distance);
                break;
            case WeaponCategory.RailGun:
                ((InternalRailGun)internalBaseWeapon.weapon).PerformFireEffect(false, _dependency.hit, _dependency.hitSelf,
                    _dependency.normal, normalVector, false, null, _dependency.targetType, distance);
                break;
            case WeaponCategory.PlasmaCannon:
                ((InternalPlasmaCannon)internalBaseWeapon.weapon).PerformExplosionEffect(_dependency.hitPoint, _dependency.hitPoint, 
                    _dependency.normal, false, _dependency.hitSelf, null, _dependency.targetType, distance);
                break;
        }
    }

    bool WeaponIsDestroyed(UnityEngine.GameObject firedWeapon)
    {
        return firedWeapon == null;
    }

    #region Properties
    [Inject(true)]
    public NetworkMachineManager machineManager { private get; set; }
    [Inject(true)]
    public CustomClasses.Simulation.MachinesContainer machinesContainer { private get; set; }
    [Inject(true)]
    public LivePlayersContainer livePlayersContainer { private get; set; }
    [Inject(true)]
    public WeaponsContainer weaponsContainer { private get; set; }
    [Inject(true)]
    public WeaponListUtility weaponListUtility { private get; set; }
    [Inject(true)]
    public CameraHelper camHelper { private get; set; }
    #endregion

    #region Private Members
    FireMissDependency _dependency;
    #endregion
}
