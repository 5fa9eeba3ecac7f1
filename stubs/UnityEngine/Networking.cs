// Stands in for the Unity engine API: the built-in networking of older players (no server is reached: connecting fails).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum NetworkPeerType { Disconnected, Server, Client, Connecting }

	public enum NetworkConnectionError { NoError = 0, ConnectionFailed = 15 }

	public enum RPCMode { Server }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPC : Attribute { }

	public struct NetworkPlayer
	{
	}

	public struct NetworkViewID
	{
	}

	public struct NetworkMessageInfo
	{
		public NetworkPlayer sender { get; internal set; }
	}

	// Written values are read back in the same order.
	public sealed class BitStream
	{
		readonly List<object> values = new List<object>();
		int next;

		public bool isReading { get; internal set; }

		public void Serialize(ref int value) => Serialize<int>(ref value);
		public void Serialize(ref short value) => Serialize<short>(ref value);
		public void Serialize(ref float value) => Serialize<float>(ref value);
		public void Serialize(ref Vector3 value) => Serialize<Vector3>(ref value);
		public void Serialize(ref Quaternion value) => Serialize<Quaternion>(ref value);

		void Serialize<T>(ref T value)
		{
			if (isReading)
				value = (T)values[next++];
			else
				values.Add(value);
		}
	}

	public sealed class NetworkView : Behaviour
	{
		public void RPC(string name, RPCMode mode, params object[] args) { }
	}

	public static class Network
	{
		public static NetworkPeerType peerType => NetworkPeerType.Disconnected;
		public static NetworkPlayer[] connections => new NetworkPlayer[0];
		public static float sendRate { get; set; } = 15f;

		public static NetworkConnectionError Connect(string IP, int remotePort) => NetworkConnectionError.ConnectionFailed;
		public static void Disconnect() { }
	}

	public partial class Component
	{
		public NetworkView networkView => GetComponent<NetworkView>();
	}
}
