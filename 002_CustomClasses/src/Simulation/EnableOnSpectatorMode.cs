/*
 * Shows or hides its game object whenever the spectator mode activator reports a change,
 * registering after injection and unregistering on destruction.
 */
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
    public class EnableOnSpectatorMode : MonoBehaviour, IInitialize
    {
        [Inject(true)]
        internal ISpectatorModeActivator spectatorModeActivator { private get; set; }

        public void OnDependenciesInjected()
        {
            // With no activator injected, this component never toggles the object.
            if (spectatorModeActivator != null)
            {
                spectatorModeActivator.Register(SetEnabled);
            }
        }

        private void OnDestroy()
        {
            if (spectatorModeActivator != null)
            {
                spectatorModeActivator.Unregister(SetEnabled);
            }
        }

        /// <summary>
        /// The killer id is ignored; only the flag matters.
        /// </summary>
        private void SetEnabled(int myKiller, bool enabled)
        {
            gameObject.SetActive(enabled);
        }
    }
}
