/*
 * Keeps a local camera cube registered with the injected CubeCameraManager only while it is
 * enabled. Nothing registers until both SetLocal and Start have run, and Start calls OnEnable
 * itself because Unity's first OnEnable fires before Start.
 */
using Svelto.IoC;
using UnityEngine;

namespace CustomClasses.Cubes
{
    public sealed class CubeCamera : MonoBehaviour, ISkipCubeCombining
    {
        private bool _isLocal;
        private bool _initialized;

        [Inject(true)]
        private CubeCameraManager cameraManger { get; set; }

        internal void SetLocal()
        {
            _isLocal = true;
        }

        private void Start()
        {
            _initialized = true;

            this.OnEnable();
        }

        private void OnEnable()
        {
            if (_isLocal && _initialized)
            {
                cameraManger.Register(this);
            }
        }

        private void OnDisable()
        {
            if (_isLocal && _initialized)
            {
                cameraManger.DeRegister(this);
            }
        }
    }
}
