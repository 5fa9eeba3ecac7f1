/*
 * Unity component for a rail gun. Once dependencies are injected, it builds an InternalRailGun
 * from the injected rail graphics and remote manager, then exposes it to the base class as weapon
 * and forwards Start to it.
 */
using Svelto.IoC;
using UnityEngine;

sealed class RailGun : BaseWeapon
{
    [Inject(true)] internal IGameObjectFactory gameObjectFactory { private get; set; }
    [Inject(true)] internal IMachineMap machineMap { private get; set; }
    [Inject(true)] internal CustomClasses.RailStateGraphicsV2 railStateGraphics { private get; set; }
    [Inject(true)] internal RailStateRemotePlayerManager railStateManager { private get; set; }

    public GameObject SuccessfulImpactElectroplatePrefab;
    public GameObject SuccessfulImpactElectroplatePrefab_E;
    public GameObject ImpactSelfPrefab;
    public GameObject chargingPrefab;
    public GameObject chargedPrefab;

    InternalRailGun _internalWeapon;

    internal override InternalBaseWeapon weapon
    {
        get { return _internalWeapon; }
    }

    public override void OnDependenciesInjected()
    {
        // Created here rather than in Start, so the inner weapon exists before Start forwards to
        // it.
        _internalWeapon = new InternalRailGun(railStateGraphics, railStateManager, this);

        base.OnDependenciesInjected();
    }

    private void Start()
    {
        _internalWeapon.Start(this);
    }

    /// <summary>
    /// Passes the inner weapon's sqrRotationVelocity through as is, so callers get the squared
    /// value.
    /// </summary>
    public float GetRotationVelocity()
    {
        return _internalWeapon.sqrRotationVelocity;
    }
}
