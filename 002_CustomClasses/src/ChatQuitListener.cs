/*
 * On application quit, disconnects every non-null, still-connected PlayerIO connection that has
 * been added to the public connections list.
 */
using System.Collections.Generic;
using PlayerIOClient;
using UnityEngine;

public class ChatQuitListener : MonoBehaviour
{
	private void OnApplicationQuit()
	{
		foreach (Connection connection in connections)
		{
			if (connection != null && connection.Connected)
			{
				connection.Disconnect();
			}
		}
	}

	public List<Connection> connections = new List<Connection>();
}
