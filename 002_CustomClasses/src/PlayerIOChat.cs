/*
 * Manages chat room connections through the Player.IO client, with one RoomHandle per room name
 * kept in a lazily created singleton. JoinChatRoom creates a handle and joins the room, or reuses
 * the existing handle's connection. LeaveRoom drops the handle and asks it to disconnect once any
 * join in progress has finished. GenerateMothershipRoomName fetches the per-room user cap from a
 * web service and lists the existing mothership rooms. It picks a room in the player's language
 * with space left, or else a new numbered name, and caches the result until
 * ClearMothershipRoomName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PlayerIOClient;

internal class PlayerIOChat
{
	/// <summary>
	/// Tracks one room's connection with two flags: _joiningRoom is set while CreateJoinRoom is in
	/// flight, and _requestDisconnection is set when a leave is asked for before or during the
	/// join.
	/// </summary>
	private class RoomHandle
	{
		public string _roomName;

		private ChatRoomType _roomType;

		private bool _joiningRoom;

		private bool _requestDisconnection;

		private Connection _currentConnection;

		private Dictionary<string, string> _roomData = new Dictionary<string, string>();

		public bool isConnected => _currentConnection != null && _currentConnection.Connected;

		public RoomHandle(string roomName, ChatRoomType chatRoomType, string language)
		{
			_roomName = roomName;
			_roomType = chatRoomType;
			_roomData = BuildRoomData(language);
			_joiningRoom = false;
			_requestDisconnection = false;
		}

		public void JoinRoom(Action<ChatConnection> OnConnected, Action<Exception> OnError)
		{
			PlayerIOUtility.Instance.WaitForClientToBeReady(delegate(PlayerIOClient.Client client)
			{
				if (!MaintenanceMode.Instance.isMaintenance && !PlayerIOUtility.Instance.quittingApplication)
				{
					_joiningRoom = true;
					// Creates the room if it does not exist yet, as visible and carrying the
					// language room data, and joins it in either case.
					client.Multiplayer.CreateJoinRoom(_roomName, _roomTypeDictionary[_roomType], true, _roomData, null, delegate(Connection connection)
					{
						// Unhooks the previous connection's disconnect handler so that a drop of
						// the old connection cannot clear this handle's new state.
						if (_currentConnection != null)
						{
							_currentConnection.OnDisconnect -= OnRoomDisconnect;
						}
						if (!connection.Connected)
						{
							OnJoiningChatRoomError(OnError, new Exception("Connected is false on successfully joined room"), _roomName, client);
						}
						else
						{
							MaintenanceMode.Instance.SetupNewConnection(connection);
							// If LeaveRoom was called during the join, the new connection is
							// closed at once instead of being handed over, and the flag is reset.
							if (!_requestDisconnection)
							{
								_currentConnection = connection;
								connection.AddOnDisconnect(OnRoomDisconnect);
								OnConnected(new ChatConnection(connection));
							}
							else
							{
								_requestDisconnection = false;
								connection.Disconnect();
							}
							_joiningRoom = false;
						}
					}, delegate(PlayerIOError error)
					{
						OnJoiningChatRoomError(OnError, error, _roomName, client);
					});
				}
			});
		}

		private void OnJoiningChatRoomError(Action<Exception> onError, Exception error, string roomName, PlayerIOClient.Client client)
		{
			// The error path runs later on the main thread, and _joiningRoom is cleared only then,
			// so WaitWhileJoining keeps waiting until the error has been delivered.
			MainThreadCaller.Instance.PushAction(delegate
			{
				Utility.Console.Log(error.ToString());
				onError(error);
				_joiningRoom = false;
			});
		}

		private void OnRoomDisconnect(object sender, string message)
		{
			_currentConnection = null;
			_joiningRoom = false;
			_requestDisconnection = false;
			// RemoveRoom removes the entry only if the dictionary still maps this name to this
			// handle, so a newer handle for the same name is kept.
			Instance.RemoveRoom(this);
			Utility.Console.LogWarning("Disconnected from the Chat " + message);
		}

		public void LeaveRoom()
		{
			// Further calls are ignored while a leave is already pending.
			if (!_requestDisconnection)
			{
				_requestDisconnection = true;
				TaskRunner.Instance.Run(WaitWhileJoining(delegate
				{
					// Checked again after waiting, because the join path or OnRoomDisconnect may
					// have cleared the flag or the connection.
					if (_requestDisconnection && isConnected)
					{
						_currentConnection.Disconnect();
					}
				}));
			}
		}

		public void ReuseConnection(Action<ChatConnection> OnConnected, Action<Exception> OnError)
		{
			TaskRunner.Instance.Run(WaitWhileJoining(delegate
			{
				// While a leave is pending, neither callback is invoked.
				if (!_requestDisconnection)
				{
					if (isConnected)
					{
						OnConnected(new ChatConnection(_currentConnection));
					}
					else
					{
						OnError(new Exception("Connection not available"));
					}
				}
			}));
		}

		/// <summary>
		/// Runs under TaskRunner and yields one frame at a time until no join is in flight. If no
		/// join ever started, for example during maintenance, the action runs at once.
		/// </summary>
		private IEnumerator WaitWhileJoining(Action action)
		{
			while (_joiningRoom)
			{
				yield return null;
			}
			action();
		}
	}

	private const string ROOM_DATA_LANGUAGE_KEY = "ChatLanguage";

	/// <summary>
	/// Maps each chat kind to a Player.IO room type; Simulation and SimulationTeam share one room
	/// type.
	/// </summary>
	private static Dictionary<ChatRoomType, string> _roomTypeDictionary = new Dictionary<ChatRoomType, string>
	{
		{
			ChatRoomType.Mothership,
			"ChatMothership"
		},
		{
			ChatRoomType.Simulation,
			"ChatSimulation"
		},
		{
			ChatRoomType.SimulationTeam,
			"ChatSimulation"
		},
		{
			ChatRoomType.Platoon,
			"ChatPlatoon"
		},
		{
			ChatRoomType.Friend,
			"ChatPrivate"
		}
	};

	private static PlayerIOChat _instance;

	private string _mothershipRoomName;

	/// <summary>
	/// Keyed by room name; a handle is added before its join completes.
	/// </summary>
	private Dictionary<string, RoomHandle> _handles = new Dictionary<string, RoomHandle>();

	public static PlayerIOChat Instance
	{
		get
		{
			if (_instance == null)
			{
				InitInstance();
			}
			return _instance;
		}
	}

	private static void InitInstance()
	{
		_instance = new PlayerIOChat();
	}

	internal void ClearMothershipRoomName()
	{
		_mothershipRoomName = null;
	}

	internal void GenerateMothershipRoomName(string baseRoomName, string language, Callback<string> roomNameGeneratedCallback)
	{
		// A cached name is returned straight away without any network query.
		if (_mothershipRoomName == null)
		{
			// Each failed step falls back to a room name that no listed room holds.
			Action useUnusedRoomName = () => roomNameGeneratedCallback(FindUnusedRoomName(baseRoomName, language, new RoomInfo[0]));
			PlayerIOUtility.Instance.WaitForClientToBeReady(delegate(PlayerIOClient.Client client)
			{
				PlayerIOUtility.Instance.QueryWebService(delegate(WebServiceConnection serviceConnection)
				{
					try
					{
						// A fresh GUID goes with the request, and the listener is registered for
						// this message's type.
						Message message = Message.Create("LoadLobbySettingsMaxUsers", Guid.NewGuid().ToString());
						serviceConnection.AddMessageListener(new string[1] { message.Type }, delegate(object sender, Message mex)
						{
							// The first integer of the reply is the maximum number of users per
							// mothership room.
							int maxUsersPerMothershipRoom = mex.GetInt(0u);
							client.Multiplayer.ListRooms(_roomTypeDictionary[ChatRoomType.Mothership], null, 0, 0, delegate(RoomInfo[] roomInfo)
							{
								FindBestMothershipRoomName(baseRoomName, language, roomInfo, maxUsersPerMothershipRoom, roomNameGeneratedCallback);
							}, delegate(PlayerIOError error)
							{
								Utility.Console.LogError("GenerateMothershipRoomName() failed " + error.ToString());
								useUnusedRoomName();
							});
						});
						serviceConnection.Send(message, delegate
						{
							useUnusedRoomName();
						});
					}
					catch
					{
						// Any exception while setting up the query falls back to an unused name.
						// Fallback names are never cached, so the next call queries again.
						useUnusedRoomName();
					}
				}, delegate
				{
					useUnusedRoomName();
				});
			});
		}
		else
		{
			roomNameGeneratedCallback(_mothershipRoomName);
		}
	}

	private void FindBestMothershipRoomName(string baseRoomName, string language, RoomInfo[] roomInfos, int maxUsersPerMothershipRoom, Callback<string> roomNameGeneratedCallback)
	{
		string text = LookForEligibleChatRoom(language, roomInfos, maxUsersPerMothershipRoom);
		// An empty string means that no existing room was eligible.
		if (text.Length == 0)
		{
			text = FindUnusedRoomName(baseRoomName, language, roomInfos);
		}
		_mothershipRoomName = text;
		roomNameGeneratedCallback(text);
	}

	private static string LookForEligibleChatRoom(string language, RoomInfo[] roomInfos, int maxUsersPerMothershipRoom)
	{
		string id = string.Empty;
		RoomInfo[] array = roomInfos;
		foreach (RoomInfo roomInfo in array)
		{
			// A room is eligible when its language data equals the language, its id contains the
			// language, and its online users are below the cap. The first match wins: with a cap
			// of 50, a room with 50 users is skipped and a later one with 12 users is chosen.
			if (!(roomInfo.RoomData[ROOM_DATA_LANGUAGE_KEY] != language) && roomInfo.Id.Contains(language) && roomInfo.OnlineUsers < maxUsersPerMothershipRoom)
			{
				id = roomInfo.Id;
				break;
			}
		}
		return id;
	}

	private string FindUnusedRoomName(string baseRoomName, string language, RoomInfo[] roomInfos)
	{
		string result = string.Empty;
		int num = 0;
		bool flag;
		do
		{
			flag = false;
			// For example, with base "Lobby", language "en" and existing rooms "Lobby.en.0" and
			// "Lobby.en.1", the loop tries 0 and 1 and returns "Lobby.en.2".
			result = baseRoomName + "." + language + "." + num;
			RoomInfo[] array = roomInfos;
			foreach (RoomInfo roomInfo in array)
			{
				if (roomInfo.Id == result)
				{
					flag = true;
				}
			}
			num++;
		}
		while (flag);
		return result;
	}

	private static Dictionary<string, string> BuildRoomData(string language)
	{
		// The key string is the same as ROOM_DATA_LANGUAGE_KEY, which LookForEligibleChatRoom
		// reads back.
		return new Dictionary<string, string>
		{
			{ "ChatLanguage", language }
		};
	}

	internal void JoinChatRoom(string roomName, ChatRoomType chatRoomType, string language, Action<ChatConnection> onConnected, Action<Exception> onError)
	{
		RoomHandle roomHandle = FindRoom(roomName);
		if (roomHandle == null)
		{
			Utility.Console.SystemLog("PlayerIOChat.JoinRoom(" + roomName + ")");
			roomHandle = new RoomHandle(roomName, chatRoomType, language);
			// Registered before the join finishes, so a second JoinChatRoom for the same name
			// reuses this handle instead of starting another join.
			_handles.Add(roomName, roomHandle);
			roomHandle.JoinRoom(onConnected, delegate(Exception e)
			{
				// A failed join removes the handle, so a later call starts again with a new one.
				RemoveRoom(roomHandle);
				onError(e);
			});
		}
		else
		{
			roomHandle.ReuseConnection(onConnected, onError);
		}
	}

	internal void LeaveRoom(string roomName)
	{
		RoomHandle roomHandle = FindRoom(roomName);
		if (roomHandle != null)
		{
			Utility.Console.SystemLog("PlayerIOChat.LeaveRoom(" + roomName + ")");
			// Removed before disconnecting, so a new join for the same name gets a new handle
			// while this one closes.
			_handles.Remove(roomHandle._roomName);
			roomHandle.LeaveRoom();
		}
		else
		{
			Utility.Console.LogError("PlayerIOChat.LeaveRoom" + roomName + ") - was not in room, ignoring");
		}
	}

	private RoomHandle FindRoom(string roomName)
	{
		if (_handles.ContainsKey(roomName))
		{
			return _handles[roomName];
		}
		return null;
	}

	private void RemoveRoom(RoomHandle room)
	{
		if (FindRoom(room._roomName) == room)
		{
			_handles.Remove(room._roomName);
		}
	}
}
