/*
 * A MonoBehaviour shell that carries Inspector-set weapon parts and injected services, and
 * forwards lifecycle and interface calls to the InternalBaseWeapon that each subclass returns from
 * the abstract weapon property. After injection, OnDependenciesInjected hands every injected
 * service to that inner object in one call. Unity enable, disable and destroy, owner assignment,
 * overclock level-ups, recolouring and entity-context membership are each relayed to the same
 * object. OnEnable and OnMachineRecoloured tolerate a null weapon; the other forwarders
 * dereference it directly, so the inner weapon must exist before they run.
 */
using CustomClasses;
using CustomClasses.Simulation;
using Simulation;
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;

internal abstract class BaseWeapon : MonoBehaviour, IInitialize, IVisibilityTracker, IAssignOwner, IOverclockable, INotifyMachineRecoloured, ISkipCubeCombining, IContextAware, IOnReferencesDisposed
{
    #region Properties

    [MarkForDisposal]
    [SerializeField]
    internal Transform HorizontalTransform;
    
    [MarkForDisposal]
    [SerializeField]
    internal Transform VerticalTransform;
    
    [MarkForDisposal]
    [SerializeField]
    internal WeaponMoveLimits MoveLimits;
    
    [SerializeField]
    internal WeaponInfo WeaponStats;
    
    [MarkForDisposal]
    [SerializeField]
    internal WeaponAccuracy Accuracy;
    
    [MarkForDisposal]
    [SerializeField]
    internal WeaponEffects Effects;
    
    [SerializeField]
    internal MountMode MountingMode;
    
    [SerializeField]
    internal WeaponHitEffects hitEffects;
    
    /// <summary>
    /// Every forwarding member below reads this property, so a subclass must return the same inner
    /// instance each time for add/remove and enable/disable calls to pair up.
    /// </summary>
    internal abstract InternalBaseWeapon weapon { get; }

    [Inject(true)]
    protected GameObjectPool gameObjectPool { get; set; }

    [Inject(true)]
    internal LivePlayersContainer livePlayersContainer { get; set; }

    [Inject(true)]
    internal RigidbodyDataContainer rigidbodyDataContainer { get; set; }

    [Inject(true)]
    internal MachineRootContainer machineRootContainer { get; set; }

    [Inject(true)]
    internal MachinesContainer machinesContainer { get; set; }

    [Inject(true)]
    internal DrivingSeatsContainer drivingSeatsContainer { get; set; }

    [Inject(true)]
    internal ZoomMode zoomMode { get; set; }

    [Inject(true)]
    internal RemoteClientWeaponFire remoteWeaponFire { get; set; }

    [Inject(true)]
    internal PlayerTeamsContainer playerTeamsContainer { get; set; }

    [Inject(true)]
    internal NetworkMachineManager machineManager { get; set; }

    [Inject(true)]
    internal ICubeDamagePropagator cubeDamagePropagator { get; set; }

    [Inject(true)]
    internal GameStatsContainer gameStats { get; set; }

    [Inject(true)]
    internal PlayerModifierContainer modifierContainer { get; set; }

    [Inject(true)]
    internal CritHealContainer critHealContainer { get; set; }

    [Inject(true)]
    internal PlayerMachineGroundedTester _machineGroundedTester { get; set; }

    [Inject(true)]
    internal SpectateTarget _spectateTarget { get; set; }

    [Inject(true)]
    internal PlayerWeaponryStatus _pws { get; set; }

    [Inject(true)]
    internal CameraHelper cameraHelper { get; set; }

    [Inject(true)]
    internal ICommandFactory commandFactory { get; set; }

    /// <summary>
    /// Write-only: setting it pushes the flag straight into the inner weapon, and nothing is stored
    /// on this behaviour.
    /// </summary>
    public bool isHidden
    {
        set
        {
            this.weapon.isHidden = value;
        }
    }

    #endregion

    #region Unity Methods

    private void OnEnable()
    {
        // Enabling while no inner weapon exists is a no-op rather than an exception.
        if (this.weapon == null)
            return;
        this.weapon.OnEnable();
    }

    private void OnDisable() => this.weapon.OnDisable();

    private void OnDestroy() => this.weapon.OnBehaviourDestroyed();

    #endregion

    #region Interface Implementations

    /// <summary>
    /// Virtual, so a subclass that overrides it without calling the base leaves the inner weapon
    /// with none of these services.
    /// </summary>
    public virtual void OnDependenciesInjected()
    {
        this.weapon.InjectDependencies(this.gameObjectPool, this.zoomMode, this.machineRootContainer, this.machinesContainer, this.rigidbodyDataContainer, this.machineManager, this.remoteWeaponFire, this.livePlayersContainer, this.playerTeamsContainer, this.drivingSeatsContainer, this.cubeDamagePropagator, this.gameStats, this.critHealContainer, this._machineGroundedTester, this._spectateTarget, this._pws, this.modifierContainer, this.cameraHelper, this.commandFactory);
    }

    public void SetOwner(int ownerPlayerId, int machineId) => this.weapon.SetOwner(ownerPlayerId, machineId);

    public void LevelUp(OverclockerLevelData levelData) => this.weapon.LevelUp(levelData);

    public void OnMachineRecoloured(bool isEnemy, int teamColor)
    {
        // The inner weapon need not implement the interface; the as-cast yields null then, and
        // also when weapon is null, so the notification is simply skipped.
        INotifyMachineRecoloured notifyMachineRecoloured = (object)this.weapon as INotifyMachineRecoloured;
        if (notifyMachineRecoloured == null)
            return;
        notifyMachineRecoloured.OnMachineRecoloured(isEnemy, teamColor);
    }

    /// <summary>
    /// The inner weapon, not this behaviour, is what gets registered; OnRemovedFromContext removes
    /// that same object, so both calls must see one instance.
    /// </summary>
    public void OnAddedToContext(IEntitySystemContext context) => context.AddComponent(this.weapon);

    public void OnRemovedFromContext(IEntitySystemContext context) => context.RemoveComponent(this.weapon);

    public void OnReferencesDisposed()
    {
    }

    #endregion
}
