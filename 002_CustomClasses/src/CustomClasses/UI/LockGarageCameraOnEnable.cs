/*
 * Holds a lock on the injected garage CameraPreview while this object is enabled, adding the lock
 * in OnEnable and removing it in OnDisable.
 */
namespace CustomClasses.UI
{
    using Svelto.IoC;

    using UnityEngine;

    internal class LockGarageCameraOnEnable : MonoBehaviour
    {
        [Inject]
        private CameraPreview garageCameraPreview { get; set; }

        private void OnEnable()
        {
            garageCameraPreview.AddLock();
        }

        private void OnDisable()
        {
            garageCameraPreview.RemoveLock();
        }
    }
}
