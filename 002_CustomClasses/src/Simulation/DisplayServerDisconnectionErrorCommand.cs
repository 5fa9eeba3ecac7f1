using Svelto.IoC;

namespace Simulation
{
    /// <summary>
    /// The connection to the game server was lost: an error dialog says so, and its OK button takes
    /// the player back to the mothership. The dialog opens once per command.
    /// </summary>
    internal sealed class DisplayServerDisconnectionErrorCommand : DisplayConnectionErrorCommand
    {
        public DisplayServerDisconnectionErrorCommand(IGameObjectFactory factory)
            : base(factory, "CONNECTION LOST", "The connection to the game server was lost.")
        {
        }
    }
}
