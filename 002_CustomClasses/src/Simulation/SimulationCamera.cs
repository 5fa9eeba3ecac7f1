using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// The battle camera. DynamicDistance is extra follow distance that movement parts ask for,
    /// such as a blink; InitializeStartingAngle turns the camera to look the way its robot faces.
    /// </summary>
    public class SimulationCamera : MonoBehaviour
    {
        public static float DynamicDistance;

        public virtual void InitializeStartingAngle()
        {
            Transform reference = transform.parent != null ? transform.parent : transform;
            transform.rotation = Quaternion.Euler(0f, reference.eulerAngles.y, 0f);
        }
    }
}
