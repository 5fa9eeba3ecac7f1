/*
 * Holds a board object and its rigidbody; building it also destroys every Rigidbody component on
 * each given cube and on the cube's children.
 */
using System;
using Svelto.DataStructures;
using UnityEngine;

internal sealed class RBEntity
{
    internal bool isKinematic
    {
        // Reads the rigidbody's current flag on each call rather than storing a copy.
        get { return rigidBody.isKinematic; }
    }

    internal readonly Rigidbody rigidBody;
    internal readonly GameObject board;

    public RBEntity(FasterList<Transform> cubes, GameObject board, Rigidbody rigidBody)
    {
        this.board = board;
        this.rigidBody = rigidBody;

        var count = cubes.Count;
        for (var i = 0; i < count; i++)
        {
            //don't need rigidbodies on cubes
            var cubeRbs = cubes[i].GetComponentsInChildren<Rigidbody>();
            foreach (var cubeRb in cubeRbs)
            {
                // Object.Destroy takes effect at the end of the frame, so these components still
                // exist until then.
                UnityEngine.Object.Destroy(cubeRb);
            }
        }
    }
}
