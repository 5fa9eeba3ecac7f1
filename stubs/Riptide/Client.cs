// Stand-in for Riptide's Client; there is no game server to reach, so it never connects.
using System;

namespace Riptide
{
	public class Connection
	{
		public bool CanQualityDisconnect { get; set; }
		public int MaxSendAttempts { get; set; }
		public int MaxAvgSendAttempts { get; set; }
		public int AvgSendAttemptsResilience { get; set; }
	}

	public class Client
	{
		public event EventHandler Connected;
		public event EventHandler ConnectionFailed;
		public event EventHandler Disconnected;
		public event EventHandler<MessageReceivedEventArgs> MessageReceived;

		public string Name { get; private set; }
		public int TimeoutTime { get; set; }
		public int HeartbeatInterval { get; set; }
		public Connection Connection { get; private set; }
		public bool IsConnected { get { return false; } }
		public bool IsConnecting { get { return false; } }
		public short RTT { get { return -1; } }
		public short SmoothRTT { get { return -1; } }

		public Client(string logName = "CLIENT")
		{
			Name = logName;
			Connection = new Connection();
		}

		public bool Connect(string hostAddress, int maxConnectionAttempts = 5)
		{
			return false;
		}

		public void Disconnect() { }

		public void Update() { }

		public ushort Send(Message message) { return 0; }
	}
}
