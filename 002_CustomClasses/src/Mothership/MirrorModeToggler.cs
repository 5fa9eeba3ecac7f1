/*
 * Shows this GameObject only while mirror mode is on. After injection it subscribes to mirrorMode
 * changes and starts out hidden.
 */
using Svelto.IoC;
using UnityEngine;

namespace Mothership
{
    public class MirrorModeToggler : MonoBehaviour, IInitialize
    {
        [Inject]
        internal MirrorMode mirrorMode { private get; set; }

        public void OnDependenciesInjected()
        {
            mirrorMode.OnMirrorModeChanged += HandleOnMirrorModeChanged;
            HandleOnMirrorModeChanged(false);   //initial visibility
        }

        private void HandleOnMirrorModeChanged(bool enabled)
        {
            gameObject.SetActive(enabled);
        }
    }
}
