/*
 * A beam weapon component whose behaviour is delegated to an InternalNanoBeam that is given the
 * cube healing propagator.
 */
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{

    class NanoBeam : BaseWeapon
    {
        [SerializeField] internal BeamEffects beamEffects;
        [SerializeField] internal BeamStats beamStats;
        private InternalNanoBeam _internalWeapon;

        [Inject(true)] internal CubeHealingPropagator healingPropagator { private get; set; }

        internal override InternalBaseWeapon weapon
        {
            get { return _internalWeapon; }
        }

        public override void OnDependenciesInjected()
        {
            // The internal weapon is created before the base call runs, so the weapon property is
            // already non-null during it.
            _internalWeapon = new InternalNanoBeam(healingPropagator, this);
            base.OnDependenciesInjected();
        }

        private void Start()
        {
            // Relies on injection having run before Start; otherwise _internalWeapon is null.
            _internalWeapon.Start(this);
        }
    }
}
