/*
 * A cube whose functional parts can all be enabled or disabled together.
 */
namespace Simulation
{
    interface IPausableFunctionalCube
    {
        void SetFunctionalsEnabled(bool enabled);
    }
}
