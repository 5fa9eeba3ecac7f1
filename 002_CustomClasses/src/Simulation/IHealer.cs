/*
 * A component that reports whether it is active, its position, and its shield colliders, which are
 * one cylinder and an array of spheres.
 */
using Framework.ES;
using UnityEngine;

namespace Simulation
{
    public interface IHealer : IComponent
    {
        bool IsActive();
        Vector3 GetPosition();
        FusionShieldCollider GetCylinder();
        FusionShieldCollider[] GetSpheres();
    }
}
