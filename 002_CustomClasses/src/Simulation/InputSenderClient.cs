using Framework.ES;

namespace Simulation
{
    /// <summary>
    /// The entity-system component that marks this client as the sender of its own player input.
    /// </summary>
    internal sealed class InputSenderClient : IComponent
    {
    }
}
