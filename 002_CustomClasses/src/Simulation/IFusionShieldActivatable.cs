/*
 * A component with a team id whose shield can be switched on or off.
 */
using Framework.ES;

namespace Simulation
{
    interface IFusionShieldActivatable : IComponent
    {
        int teamId { get; }
        void EnableShield(bool enabled);
    }
}
