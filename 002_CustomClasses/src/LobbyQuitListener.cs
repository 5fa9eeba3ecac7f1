using UnityEngine;
using PlayerIOClient;
using System.Collections.Generic;

/// <summary>
/// Call when quitting cube to disconnect all lobby connections.
/// </summary>
internal sealed class LobbyQuitListener : MonoBehaviour
{
    public Dictionary<string, Connection> connections = new Dictionary<string, Connection>();

    void OnApplicationQuit()
    {
        foreach ( Connection conn in connections.Values )
        {
            // Entries may be null or already disconnected, so only live connections are closed.
            if ( conn != null && conn.Connected )
            {
                conn.Disconnect();
            }
        }
    }
}
