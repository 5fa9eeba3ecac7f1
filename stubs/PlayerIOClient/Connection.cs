// Stand-in for a Player.IO room connection: it carries messages to and from an in-process room that the server stand-in (Multiplayer.Server) hands out.
using System;

namespace PlayerIOClient
{
	public delegate void MessageReceivedEventHandler(object sender, Message e);
	public delegate void DisconnectEventHandler(object sender, string reason);

	public class Connection
	{
		public event MessageReceivedEventHandler OnMessage;
		public event DisconnectEventHandler OnDisconnect;

		readonly Action<Message> _toRoom;
		readonly Action _onLeave;

		// The room's side: toRoom takes what the client sends, onLeave is told when the client disconnects.
		public Connection(Action<Message> toRoom, Action onLeave)
		{
			_toRoom = toRoom;
			_onLeave = onLeave;
			Connected = true;
		}

		public bool Connected { get; private set; }

		public void AddOnMessage(MessageReceivedEventHandler handler) { OnMessage += handler; }
		public void RemoveOnMessage(MessageReceivedEventHandler handler) { OnMessage -= handler; }
		public void AddOnDisconnect(DisconnectEventHandler handler) { OnDisconnect += handler; }
		public void RemoveOnDisconnect(DisconnectEventHandler handler) { OnDisconnect -= handler; }

		public void Send(Message message)
		{
			if (Connected)
				_toRoom(message);
		}

		public void Send(string type, params object[] parameters) { Send(Message.Create(type, parameters)); }

		// The room's side: a message to this client.
		public void Deliver(Message message)
		{
			if (Connected && OnMessage != null)
				OnMessage(this, message);
		}

		public void Disconnect()
		{
			if (!Connected)
				return;
			Connected = false;
			if (_onLeave != null)
				_onLeave();
			if (OnDisconnect != null)
				OnDisconnect(this, "Disconnected");
		}
	}
}
