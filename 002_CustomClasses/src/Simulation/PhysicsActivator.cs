using Svelto.DataStructures;
using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// Gives a built robot its physics body: one kinematic rigidbody under the machine board that
    /// holds every cube and the collider structure, placed at the spawn point with the spawn
    /// rotation.
    /// </summary>
    internal static class PhysicsActivator
    {
        const float CUBE_MASS = 1f;

        public static RBEntity ActivatePhysicsKinematic(PreloadedMachine machine, FasterList<Transform> allCubeTransforms, FasterList<InstantiatedCube> allCubes,
                                                         Transform allColliders, Vector3 targetPosition, Vector3 spawnPoint, Quaternion rotation,
                                                         IMachineMap machineMap, TargetType targetType)
        {
            // The board is the robot's root, made here: the preloader takes it from the entity.
            GameObject board = machine.machineBoard ?? new GameObject("MachineBoard");
            GameObject rbObject = new GameObject("MachineRigidbody");
            rbObject.layer = board.layer;

            Transform rbTransform = rbObject.transform;
            rbTransform.parent = board.transform;
            rbTransform.position = targetPosition;
            rbTransform.rotation = Quaternion.identity;

            for (int i = 0; i < allCubeTransforms.Count; i++)
                allCubeTransforms[i].parent = rbTransform;
            allColliders.parent = rbTransform;

            // Turning the body about the spawn point turns the whole robot with it.
            rbTransform.position = spawnPoint + rotation * (targetPosition - spawnPoint);
            rbTransform.rotation = rotation;

            Rigidbody rb = rbObject.AddComponent<Rigidbody>();
            rb.isKinematic = true;
            rb.mass = Mathf.Max(1, allCubes.Count) * CUBE_MASS;

            return new RBEntity(allCubeTransforms, board, rb);
        }
    }
}
