// Stand-in for Riptide's Client: it reaches a game server of this process (Server stand-in) listening on the port of a loopback address; any other address finds no server.
using System;
using System.Collections.Generic;

namespace Riptide
{
	public class Connection
	{
		public ushort Id { get; internal set; }
		public bool CanQualityDisconnect { get; set; }
		public int MaxSendAttempts { get; set; }
		public int MaxAvgSendAttempts { get; set; }
		public int AvgSendAttemptsResilience { get; set; }

		internal Client Client;
	}

	public class Client
	{
		public event EventHandler Connected;
		public event EventHandler ConnectionFailed;
		public event EventHandler Disconnected;
		public event EventHandler<MessageReceivedEventArgs> MessageReceived;

		readonly Queue<Message> _received = new Queue<Message>();
		Server _server;
		bool _connecting;

		public string Name { get; private set; }
		public int TimeoutTime { get; set; }
		public int HeartbeatInterval { get; set; }
		public Connection Connection { get; private set; }
		public bool IsConnected { get; private set; }
		public bool IsConnecting { get { return _connecting; } }
		public short RTT { get { return (short)(IsConnected ? 0 : -1); } }
		public short SmoothRTT { get { return RTT; } }

		public Client(string logName = "CLIENT")
		{
			Name = logName;
			Connection = new Connection { Client = this };
		}

		// Starts the attempt; Update reports Connected or ConnectionFailed.
		public bool Connect(string hostAddress, int maxConnectionAttempts = 5)
		{
			if (IsConnected || _connecting)
				return false;
			string[] hostPort = hostAddress.Split(':');
			ushort port;
			_server = hostPort.Length == 2 && (hostPort[0] == "127.0.0.1" || hostPort[0] == "localhost") && ushort.TryParse(hostPort[1], out port) ? Server.Listening(port) : null;
			_connecting = true;
			return true;
		}

		public void Disconnect()
		{
			_connecting = false;
			if (!IsConnected)
				return;
			IsConnected = false;
			_received.Clear();
			_server.Leave(Connection);
		}

		// Runs the in-process server's loop, then hands out what it sent.
		public void Update()
		{
			if (_connecting)
			{
				_connecting = false;
				if (_server == null || !_server.Accept(Connection))
				{
					if (ConnectionFailed != null)
						ConnectionFailed(this, EventArgs.Empty);
					return;
				}
				IsConnected = true;
				if (Connected != null)
					Connected(this, EventArgs.Empty);
			}
			if (!IsConnected)
				return;
			_server.Update();
			while (IsConnected && _received.Count > 0)
			{
				Message message = _received.Dequeue();
				if (MessageReceived != null)
					MessageReceived(this, new MessageReceivedEventArgs(Connection, message.Id, message));
			}
		}

		public ushort Send(Message message)
		{
			if (IsConnected)
				_server.Receive(Connection, message.Copy());
			return 0;
		}

		// The server's side: a message to this client, or the server dropping it.
		internal void Deliver(Message message)
		{
			_received.Enqueue(message);
		}

		internal void Drop()
		{
			if (!IsConnected)
				return;
			IsConnected = false;
			_received.Clear();
			if (Disconnected != null)
				Disconnected(this, EventArgs.Empty);
		}
	}
}
