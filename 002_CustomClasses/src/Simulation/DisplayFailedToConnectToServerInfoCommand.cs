using Svelto.IoC;

namespace Simulation
{
    /// <summary>
    /// The game server could not be reached: an error dialog says so, and its OK button takes
    /// the player back to the mothership. The dialog opens once per command.
    /// </summary>
    internal sealed class DisplayFailedToConnectToServerInfoCommand : DisplayConnectionErrorCommand
    {
        public DisplayFailedToConnectToServerInfoCommand(IGameObjectFactory factory)
            : base(factory, "CONNECTION FAILED", "Could not connect to the game server.")
        {
        }
    }
}
