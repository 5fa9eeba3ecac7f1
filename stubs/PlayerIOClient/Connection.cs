// Stand-in for a Player.IO room connection; with no game server it is never connected.
namespace PlayerIOClient
{
	public delegate void MessageReceivedEventHandler(object sender, Message e);
	public delegate void DisconnectEventHandler(object sender, string reason);

	public class Connection
	{
		public event MessageReceivedEventHandler OnMessage;
		public event DisconnectEventHandler OnDisconnect;

		public bool Connected { get { return false; } }

		public void AddOnMessage(MessageReceivedEventHandler handler) { OnMessage += handler; }
		public void RemoveOnMessage(MessageReceivedEventHandler handler) { OnMessage -= handler; }
		public void AddOnDisconnect(DisconnectEventHandler handler) { OnDisconnect += handler; }
		public void RemoveOnDisconnect(DisconnectEventHandler handler) { OnDisconnect -= handler; }

		public void Send(Message message) { }
		public void Send(string type, params object[] parameters) { }

		public void Disconnect()
		{
			if (OnDisconnect != null)
				OnDisconnect(this, "Disconnected");
		}
	}
}
