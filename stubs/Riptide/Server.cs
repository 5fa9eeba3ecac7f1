// Stand-in for Riptide's Server, in process: it listens on a port of this process for Client stand-ins; it has no loop of its own, its Update runs when a connected client updates.
using System;
using System.Collections.Generic;

namespace Riptide
{
	public class ServerConnectedEventArgs : EventArgs
	{
		public Connection Client { get; private set; }

		public ServerConnectedEventArgs(Connection client)
		{
			Client = client;
		}
	}

	public class ServerDisconnectedEventArgs : EventArgs
	{
		public Connection Client { get; private set; }

		public ServerDisconnectedEventArgs(Connection client)
		{
			Client = client;
		}
	}

	public class Server
	{
		static readonly Dictionary<ushort, Server> listening = new Dictionary<ushort, Server>();

		public event EventHandler<ServerConnectedEventArgs> ClientConnected;
		public event EventHandler<MessageReceivedEventArgs> MessageReceived;
		public event EventHandler<ServerDisconnectedEventArgs> ClientDisconnected;

		readonly Dictionary<ushort, Connection> _clients = new Dictionary<ushort, Connection>();
		readonly Queue<KeyValuePair<Connection, Message>> _received = new Queue<KeyValuePair<Connection, Message>>();
		ushort _maxClientCount;
		ushort _nextId = 1;

		public ushort Port { get; private set; }
		public bool IsRunning { get; private set; }
		public int ClientCount { get { return _clients.Count; } }

		internal static Server Listening(ushort port)
		{
			Server server;
			return listening.TryGetValue(port, out server) ? server : null;
		}

		public void Start(ushort port, ushort maxClientCount)
		{
			Stop();
			Port = port;
			_maxClientCount = maxClientCount;
			listening[port] = this;
			IsRunning = true;
		}

		public void Stop()
		{
			if (!IsRunning)
				return;
			IsRunning = false;
			listening.Remove(Port);
			foreach (Connection client in new List<Connection>(_clients.Values))
				DisconnectClient(client.Id);
		}

		// Raises a received event for each message the clients sent since the last Update.
		public virtual void Update()
		{
			while (_received.Count > 0)
			{
				KeyValuePair<Connection, Message> received = _received.Dequeue();
				if (_clients.ContainsKey(received.Key.Id) && MessageReceived != null)
					MessageReceived(this, new MessageReceivedEventArgs(received.Key, received.Value.Id, received.Value));
			}
		}

		public void Send(Message message, ushort toClient)
		{
			Connection client;
			if (_clients.TryGetValue(toClient, out client))
				client.Client.Deliver(message.Copy());
		}

		public void SendToAll(Message message)
		{
			foreach (ushort id in new List<ushort>(_clients.Keys))
				Send(message, id);
		}

		public void DisconnectClient(ushort id)
		{
			Connection client;
			if (!_clients.TryGetValue(id, out client))
				return;
			Remove(client);
			client.Client.Drop();
		}

		internal bool Accept(Connection client)
		{
			if (!IsRunning || _clients.Count >= _maxClientCount)
				return false;
			client.Id = _nextId++;
			_clients[client.Id] = client;
			if (ClientConnected != null)
				ClientConnected(this, new ServerConnectedEventArgs(client));
			return true;
		}

		internal void Receive(Connection client, Message message)
		{
			_received.Enqueue(new KeyValuePair<Connection, Message>(client, message));
		}

		internal void Leave(Connection client)
		{
			if (_clients.ContainsKey(client.Id))
				Remove(client);
		}

		void Remove(Connection client)
		{
			_clients.Remove(client.Id);
			if (ClientDisconnected != null)
				ClientDisconnected(this, new ServerDisconnectedEventArgs(client));
		}
	}
}
