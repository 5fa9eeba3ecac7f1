/*
 * Scene-side weapon component that holds prefabs and tuning values and passes the actual behaviour
 * to an InternalInstantProjectileWeapon. That object is built once dependencies are injected and
 * is exposed through the weapon property.
 */
using Svelto.IoC;

using UnityEngine;

internal sealed class InstantProjectileWeapon : BaseWeapon, IInitialize
{
    public GameObject _SuccessfulImpactShieldsPrefab;
    public GameObject _SuccessfulImpactShieldsPrefab_E;

    public GameObject ImpactSelfPrefab;
    internal InternalInstantProjectileWeapon _internalWeapon;

    [Inject(true)]
    internal IGameObjectFactory gameObjectFactory { private get; set; }

    [Inject(true)]
    internal IMachineMap    machineMap { private get; set; }

    public float MaxDamageDistance = 50f;
    public int MinDamage = 1;
    public float MinDamageDistance = 80f;

    internal override InternalBaseWeapon weapon { get { return _internalWeapon; } }

    public override void OnDependenciesInjected()
    {
        // Created before calling the base, so the weapon property already returns it during that
        // call and in Start.
        _internalWeapon = new InternalInstantProjectileWeapon(this);
        base.OnDependenciesInjected();
    }

    void Start()
    {
        _internalWeapon.Start(this);
    }
}
