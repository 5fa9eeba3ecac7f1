/*
 * Unity component for the plasma cannon. Serialized tuning values and effect prefabs sit on the
 * component, while the firing logic lives in an InternalPlasmaCannon built from the injected audio
 * and splash-damage helpers plus this component.
 */
using Fabric;
using Svelto.IoC;
using UnityEngine;
using Simulation;

internal sealed class PlasmaCannon : BaseWeapon, IInitialize, IOverclockableForRemotePlayer
{
    [SerializeField]
    internal int damageAtEdge = 1;
    [SerializeField]
    internal float maxRange = 1;
    [SerializeField]
    internal float maxTime = 3f;
    [SerializeField]
    internal float timeToFullDamage = 1; //[0,1]
    [SerializeField]
    internal float explosionRadius = 1;
    [SerializeField]
    internal float startingRadiusScale = .5f; //how large the red inner sphere should start as when the weapon is charged

    public GameObject HitSelfPrefab;
    public GameObject SecondaryImpactPrefab;
    public GameObject SecondaryImpactPrefab_E;
    public GameObject SecondaryImpactElectroplatePrefab;
    public GameObject SecondaryImpactElectroplatePrefab_E;

    [SerializeField]
    internal SecondPlasmaShot secondPlasmaShot;

    public string chargeSound = "KUB_DEMO_fabric_PlasmaCannon_lvl_all_charge";
    public string chargeFinishedSound = "KUB_DEMO_fabric_PlasmaCannon_lvl_all_reloaded";

    private InternalPlasmaCannon _internalWeapon;
    [Inject(true)] PlasmaCannonAudio plasmaCannonAudio { get; set; }
    [Inject(true)] SplashDamageUtility weaponSplashDamageUtil { get; set; }

    internal override InternalBaseWeapon weapon
    {
        get { return _internalWeapon; }
    }

    public override void OnDependenciesInjected()
    {
        // The internal weapon is built before the base call, so the weapon property already
        // returns it while the base finishes injection.
        _internalWeapon = new InternalPlasmaCannon(plasmaCannonAudio, weaponSplashDamageUtil, this);
        base.OnDependenciesInjected();
    }

    void Start()
    {
        // Relies on injection having run first; if Start came before it, _internalWeapon would
        // still be null.
        _internalWeapon.Start(this);
    }
}
