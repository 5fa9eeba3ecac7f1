/*
 * A component that exposes its transform, its owning player id and whether it is active.
 */
using Framework.ES;
using UnityEngine;

namespace Simulation
{
    public interface ICurable : IComponent
    {
        Transform GetTransform();
        int GetPlayerId();
        bool IsActive();
    }
}
