using Svelto.DataStructures;
using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// Keeps a robot's physics in step with its cubes: the body loses mass with every cube it
    /// loses. GetTolerance is the gap allowed when neighbouring cube colliders are merged.
    /// </summary>
    internal sealed class PhysicsActivatorRunner
    {
        const float LOCAL_PLAYER_TOLERANCE = 0.01f;
        const float REMOTE_PLAYER_TOLERANCE = 0.05f;
        const float STRUCTURE_TOLERANCE = 0.1f;

        public static float GetTolerance(bool isLocalPlayer, TargetType targetType)
        {
            if (targetType != TargetType.Player)
                return STRUCTURE_TOLERANCE;
            return isLocalPlayer ? LOCAL_PLAYER_TOLERANCE : REMOTE_PLAYER_TOLERANCE;
        }

        public void RunPhysicsActivatorOnDestroy(Rigidbody rb, FasterList<InstantiatedCube> destroyedCubes, FasterList<InstantiatedCube> damagedCubes,
                                                 int hitPlayerId, int numRemaining, int oldNumCubes, bool targetIsMe, MachineCluster machineCluster, TargetType targetType)
        {
            if (rb == null || oldNumCubes <= 0 || numRemaining <= 0 || numRemaining >= oldNumCubes)
                return;

            rb.mass *= (float)numRemaining / oldNumCubes;
            if (!rb.isKinematic)
                rb.WakeUp();
        }
    }
}
