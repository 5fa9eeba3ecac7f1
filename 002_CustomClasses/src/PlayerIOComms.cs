using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using PlayerIOClient;
using SocialServiceLayer;

/// <summary>
/// The player's own rooms on Player.IO: the room that marks the player online, and the social
/// event room whose messages are handed to the listener registered for their event code. A social
/// message's type is the event code's name, followed by pairs of parameter code and value.
/// </summary>
internal sealed class PlayerIOComms
{
	const string MY_ROOM_TYPE = "PlayerRoom";
	const string SOCIAL_EVENT_ROOM_TYPE = "SocialEvents";
	const string SOCIAL_EVENT_ROOM_PREFIX = "social_";

	static PlayerIOComms _instance;

	public static PlayerIOComms Instance
	{
		get
		{
			if (_instance == null)
				_instance = new PlayerIOComms();
			return _instance;
		}
	}

	readonly Dictionary<SocialEventCode, PhotonEventListener> _handlers = new Dictionary<SocialEventCode, PhotonEventListener>();
	Connection _myRoom;
	Connection _socialEventRoom;

	public void CreateMyRoom()
	{
		PlayerIOUtility.Instance.WaitForClientToBeReady(client =>
		{
			client.Multiplayer.CreateJoinRoom(client.ConnectUserId, MY_ROOM_TYPE, true, null, null,
				connection => _myRoom = connection,
				error => Utility.Console.LogError("Could not create the player room: " + error.Message));
		});
	}

	/// <summary>
	/// An already open social room is handed out again instead of joining a second time. A failed
	/// join is tried again up to retryAttempts times before onError runs.
	/// </summary>
	public void CreateJoinSocialEventRoom(Action<Connection> onSuccess, Action<PlayerIOError> onError, int retryAttempts = 0, int attempt = 0)
	{
		if (_socialEventRoom != null && _socialEventRoom.Connected)
		{
			onSuccess(_socialEventRoom);
			return;
		}

		PlayerIOUtility.Instance.WaitForClientToBeReady(client =>
		{
			client.Multiplayer.CreateJoinRoom(SOCIAL_EVENT_ROOM_PREFIX + client.ConnectUserId, SOCIAL_EVENT_ROOM_TYPE, false, null, null,
				connection =>
				{
					_socialEventRoom = connection;
					connection.AddOnMessage(OnSocialMessage);
					onSuccess(connection);
				},
				error =>
				{
					if (attempt < retryAttempts)
						CreateJoinSocialEventRoom(onSuccess, onError, retryAttempts, attempt + 1);
					else
						onError(error);
				});
		});
	}

	public void AddMessageEventHandler<T>(SocialEventCode eventCode, SocialEventListener<T> listener)
	{
		_handlers[eventCode] = listener;
	}

	public void RemoveMessageEventHandler(SocialEventCode eventCode)
	{
		_handlers.Remove(eventCode);
	}

	void OnSocialMessage(object sender, Message message)
	{
		SocialEventCode eventCode;
		PhotonEventListener listener;
		if (!Enum.TryParse(message.Type, out eventCode) || !_handlers.TryGetValue(eventCode, out listener))
			return;

		EventData eventData = new EventData();
		eventData.Code = (byte)eventCode;
		eventData.Parameters = new Dictionary<byte, object>();
		for (uint i = 0; i + 1 < message.Count; i += 2)
			eventData.Parameters[Convert.ToByte(message[i])] = message[i + 1];
		listener.OnEvent(eventData);
	}
}
