/*
 * Holds per-rotor motion state: previous local and world positions with their velocities, a facing
 * face, and flags for initialisation, hovering and flipped X input.
 */
namespace Simulation
{
    internal sealed class RotorData
    {
        public RotorData() { }

        public System.Boolean initialised;
        public System.Boolean hoveringRotor;
        public UnityEngine.Vector3 prevLocalPos = UnityEngine.Vector3.zero;
        public UnityEngine.Vector3 localVel = UnityEngine.Vector3.zero;
        public UnityEngine.Vector3 prevWorldPos = UnityEngine.Vector3.zero;
        public UnityEngine.Vector3 worldVel = UnityEngine.Vector3.zero;
        public CubeFace facingDirection;
        public System.Boolean xInputFlipped;
    }
}
