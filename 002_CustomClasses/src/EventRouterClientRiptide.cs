/*
 * Carries network events between this client and the server over a Riptide client. Incoming
 * messages with id 0 are unpacked into an event type and a byte payload, then passed to the client
 * event manager. Sending packs the same layout under id 0, and only while the manager reports this
 * peer as a client.
 */
using NetworkEvents;
using UnityEngine;

public sealed class EventRouterClientRiptide
{
	INetworkEventManagerClient				_networkEventManager;
	CustomClasses.Networking.NetworkManagerRiptide	_networkManager;

	internal EventRouterClientRiptide(INetworkEventManagerClient networkEventManager, CustomClasses.Networking.NetworkManagerRiptide networkManager)
	{
		_networkEventManager= networkEventManager;
		_networkManager		= networkManager;
		// Because of this subscription, every message the client receives goes through
		// OnServerMessage.
		_networkManager.Client.MessageReceived += OnServerMessage;
	}

	void OnServerMessage(object sender, Riptide.MessageReceivedEventArgs e)
	{
		Riptide.Message recievedMessage = e.Message;
		
        switch (e.MessageId)
		{
			case 0:
				// The read order must match the write order in SendRemoteEvent: a ushort event
				// type, then the byte array.
				NetworkEvents.NetworkEvent type = (NetworkEvents.NetworkEvent)recievedMessage.GetUShort();
				byte[] data = recievedMessage.GetBytes();
				_networkEventManager.ReceiveEvent<int>(type, -1, data); // user id is not used though it would be needed in the case of broadcast messages
				break;
			// Messages with id 1 are accepted and dropped without logging.
			case 1:
				break;
			default: Utility.Console.LogError("Unhandled message type: " + e.MessageId); break;
		}
	}
	
	public void SendRemoteEvent(NetworkEvents.NetworkEvent	type, byte[] data, Riptide.MessageSendMode sendMode)
	{
		if(_networkManager.PeerType == UnityEngine.NetworkPeerType.Client)
		{
			Riptide.Message message = Riptide.Message.Create(sendMode, 0);
			message.AddUShort((ushort)type);
			message.AddBytes(data);
			_networkManager.Client.Send(message);
		}
	}
}
