using PlayerIOClient;

namespace LobbyServiceLayer.PlayerIO
{
    partial class LobbyEventWrapper
    {
        /// <summary>
        /// Attached to lobby connections for their messages and their disconnect. The wrapper keeps
        /// no listeners (see AddServiceEventListener), so nothing is passed on.
        /// </summary>
        internal void OnEvent(object sender, Message message)
        {
        }

        internal void OnEvent(object sender, string reason)
        {
        }
    }
}
