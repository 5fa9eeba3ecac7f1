/*
 * Adapts a Unity component to an InternalTeslaRam that holds the behaviour. The internal object is
 * built in OnDependenciesInjected from the injected services. Every Unity callback, collision
 * event, level-up and context change is forwarded to it. While the component is enabled, the
 * internal object also sits in TickBehaviour's physical tick list, and OnDisable takes it out
 * again.
 */
using UnityEngine;
using CustomClasses;

namespace Simulation
{
    class CubeTeslaRam : MonoBehaviour, Svelto.IoC.IInitialize, IOverclockable, IGetDistanceFromCamera, CustomClasses.IContextAware
    {
        [SerializeField]
        internal int damage = 500;
        [SerializeField]
        internal float forceMagnitude = 150f;
        [SerializeField]
        internal float DamageRatioPassedToChassis = 0.3f;
        [SerializeField]
        internal float ProtoniumDamageScale = 1;
        [SerializeField]
        internal float DamageRatioConducted = 0;

        [SerializeField]
        internal TeslaRamEffects effects;

        public Animation animation;

        [SerializeField]
        internal TeslaRamRenderers renderers;

        [SerializeField]
        internal TeslaRamColliders colliders;

        public float[] healthPercents;

        /// <summary>
        /// Null until OnDependenciesInjected runs. Start, LevelUp, the collision handlers and the
        /// context callbacks use it without checking, so they rely on injection having happened
        /// first.
        /// </summary>
        internal InternalTeslaRam internalTeslaRam { get; private set; }

        /// <summary>
        /// Write-only; each value goes straight to the internal object.
        /// </summary>
        public float distanceFromCamera { set { internalTeslaRam.distanceFromCamera = value; } }

		[Svelto.IoC.Inject(true)]
        internal DrivingSeatsContainer drivingSeatsContainer { private get; set; }

		[Svelto.IoC.Inject(true)]
        internal MachineRootContainer machineRootContainer { private get; set; }

		[Svelto.IoC.Inject(true)]
        internal RigidbodyDataContainer rigidbodyDataContainer { private get; set; }

		[Svelto.IoC.Inject(true)]
        internal PlayerTeamsContainer playerTeamsContainer { private get; set; }

		[Svelto.IoC.Inject(true)]
        internal NetworkMachineManager machineManager { private get; set; }

		[Svelto.IoC.Inject(true)]
        internal CustomClasses.Simulation.MachinesContainer machineContainer { private get; set; }

		[Svelto.IoC.Inject(true)]
        internal ICubeDamagePropagator damagePropagator { private get; set; }

		[Svelto.IoC.Inject(true)]
        internal Svelto.Command.ICommandFactory commandFactory { private get; set; }

		[Svelto.IoC.Inject(true)]
        internal GameObjectPool gameObjectPool { private get; set; }

		[Svelto.IoC.Inject(true)]
        internal RemoteClientWeaponFire remoteClientFire { private get; set; }

		[Svelto.IoC.Inject(true)]
        internal GameStartDispatcher gameStartPresenter { private get; set; }

		[Svelto.IoC.Inject(true)]
        internal PlayerModifierContainer modifiers { private get; set; }

		[Svelto.IoC.Inject(true)]
        internal PlayerWeaponryStatus status { private get; set; }

		[Svelto.IoC.Inject(true)]
        internal TeslaRamManager teslaManager { private get; set; }

		[Svelto.IoC.Inject(true)]
        internal GameStatsContainer gameStats { private get; set; }

        /// <summary>
        /// Passes all injected services to the internal object's constructor in one call, so the
        /// order here must match that constructor's parameter list.
        /// </summary>
        public void OnDependenciesInjected()
        {
            internalTeslaRam = new InternalTeslaRam(  machineManager
                                                    , machineContainer
                                                    , drivingSeatsContainer
                                                    , playerTeamsContainer
                                                    , rigidbodyDataContainer
                                                    , machineRootContainer
                                                    , damagePropagator
                                                    , commandFactory
                                                    , gameObjectPool
                                                    , remoteClientFire
                                                    , gameStats
                                                    , modifiers
                                                    , status
                                                    , teslaManager
                                                    , gameStartPresenter);
        }

        public void LevelUp(OverclockerLevelData levelData)
        {
            internalTeslaRam.LevelUp(levelData);
        }

        void Start()
        {
            internalTeslaRam.Start(this);
        }

        void OnEnable()
        {
            // Enabling before injection does nothing, so a ram enabled that early only joins the
            // physical tick list on a later enable.
            if (internalTeslaRam != null)
            {
                internalTeslaRam.Enable();

                // Paired with RemovePhysical in OnDisable, so the internal object is ticked only
                // while this component is enabled.
                TickBehaviour.Instance.AddPhysical(internalTeslaRam);
            }
        }

        void OnDisable()
        {
            if (internalTeslaRam != null)
            {
                internalTeslaRam.Disable();

                TickBehaviour.Instance.RemovePhysical(internalTeslaRam);
            }
        }

        void OnDestroy()
        {
            if (internalTeslaRam != null)
            {
                // Cleanup on destroy is skipped when injection never happened, since no internal
                // object exists then.
                internalTeslaRam.OnDestroy();
            }
        }

        void OnCollisionEnter(Collision c)
        {
            // Collision callbacks are forwarded unchanged, and enter, stay and exit each go to
            // their own handler.
            internalTeslaRam.HandleCollisionEnter(c);
        }

        void OnCollisionExit(Collision c)
        {
            internalTeslaRam.HandleCollisionExit(c);
        }

        void OnCollisionStay(Collision c)
        {
            internalTeslaRam.HandleCollisionStay(c);
        }

        public void OnAddedToContext(IEntitySystemContext context)
        {
            // The context receives the internal object, not this component, and removal mirrors
            // this.
            context.AddComponent(internalTeslaRam);
        }

        public void OnRemovedFromContext(IEntitySystemContext context)
        {
            context.RemoveComponent(internalTeslaRam);
        }
    }
}
