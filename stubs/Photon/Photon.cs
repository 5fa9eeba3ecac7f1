// Stand-in for the Photon client library (ExitGames.Client.Photon): the operation and event data holders, and a peer that connects in process to the server stand-in that PhotonPeer.Server names.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
	}

	public class OperationRequest
	{
		public byte OperationCode;
		public Dictionary<byte, object> Parameters;
	}

	public class OperationResponse
	{
		public byte OperationCode;
		public short ReturnCode;
		public string DebugMessage;
		public Dictionary<byte, object> Parameters;
	}

	public class EventData
	{
		public byte Code;
		public Dictionary<byte, object> Parameters;
	}

	public enum ConnectionProtocol : byte
	{
		Udp = 0,
		Tcp = 1
	}

	public enum PeerStateValue : byte
	{
		Disconnected = 0,
		Connecting = 1,
		Connected = 3
	}

	public enum StatusCode
	{
		ExceptionOnConnect = 1023,
		Connect = 1024
	}

	public interface IPhotonPeerListener
	{
		void OnOperationResponse(OperationResponse operationResponse);
		void OnStatusChanged(StatusCode statusCode);
		void OnEvent(EventData eventData);
	}

	// The server side of the stand-in: the applications a peer connects to, in process. Whoever starts the server stand-in sets PhotonPeer.Server.
	public interface IPhotonServer
	{
		// What takes the peer's operations; null when the application is not served here.
		Action<OperationRequest> Connect(string applicationName, PhotonPeer peer);
	}

	// What arrives for the peer (its connection's status, responses, events) waits for Service, which hands it to the listener; what arrives
	// meanwhile waits for the next Service, as a reply over the network comes a frame later at the least.
	public class PhotonPeer
	{
		public static IPhotonServer Server { get; set; }

		readonly IPhotonPeerListener _listener;
		readonly Queue<Action> _incoming = new Queue<Action>();
		Action<OperationRequest> _toServer;

		public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocolType)
		{
			_listener = listener;
		}

		public PeerStateValue PeerState { get; private set; }

		public bool Connect(string serverAddress, string applicationName)
		{
			if (PeerState != PeerStateValue.Disconnected)
				return false;
			PeerState = PeerStateValue.Connecting;
			_toServer = Server == null ? null : Server.Connect(applicationName, this);
			_incoming.Enqueue(() =>
			{
				PeerState = _toServer == null ? PeerStateValue.Disconnected : PeerStateValue.Connected;
				_listener.OnStatusChanged(_toServer == null ? StatusCode.ExceptionOnConnect : StatusCode.Connect);
			});
			return true;
		}

		public bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable)
		{
			if (PeerState != PeerStateValue.Connected)
				return false;
			_toServer(new OperationRequest { OperationCode = customOpCode, Parameters = new Dictionary<byte, object>(customOpParameters) });
			return true;
		}

		public void Service()
		{
			for (int waiting = _incoming.Count; waiting > 0; waiting--)
				_incoming.Dequeue()();
		}

		// The server's side: a response or an event to this peer.
		public void SendOperationResponse(OperationResponse response)
		{
			_incoming.Enqueue(() => _listener.OnOperationResponse(response));
		}

		public void SendEvent(EventData eventData)
		{
			_incoming.Enqueue(() => _listener.OnEvent(eventData));
		}
	}
}
