/*
 * A component that is told, through a flag, whether respawn is active.
 */
using Framework.ES;

namespace Simulation
{
    interface INotifiableOnRespawn:IComponent
    {
        void RespawnActive(bool active);
    }
}
