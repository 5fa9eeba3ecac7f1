using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// Plays an impact sound where the robot it sits on hits something, sized by how hard it hit.
    /// Soft touches and hits within MIN_INTERVAL of the last one are silent.
    /// </summary>
    public sealed class CollisionAudio : MonoBehaviour
    {
        const float MIN_IMPACT = 1f;
        const float MIN_INTERVAL = 0.25f;

        float _lastImpactTime = float.MinValue;

        void OnCollisionEnter(Collision collision)
        {
            float magnitude = collision.relativeVelocity.magnitude;
            if (magnitude < MIN_IMPACT || Time.time - _lastImpactTime < MIN_INTERVAL)
                return;

            _lastImpactTime = Time.time;

            string sound;
            if (magnitude > 6f)
                sound = "KUB_DEMO_fabric_Phys_Impact_Metal_lrg";
            else if (magnitude > 3f)
                sound = "KUB_DEMO_fabric_Phys_Impact_Metal_med";
            else
                sound = "KUB_DEMO_fabric_Phys_Impact_Metal_sml";

            Fabric.EventManager.Instance.PostEvent(sound, Fabric.EventAction.PlaySound, null, gameObject);
            Fabric.EventManager.Instance.SetParameter(sound, "Impact_Velocity", magnitude, gameObject);
        }
    }
}
