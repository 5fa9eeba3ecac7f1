/*
 * A lazily created singleton that wraps the PlayerIO client. It picks the game environment id from
 * the argument after "-servenv" or from ServEnv, then signs the user in with one of two Connect
 * overloads and stores the resulting client. QueryWebService hands out WebServiceConnection
 * objects for a per-user "WebService" room. It waits in TaskRunner coroutines until a client
 * exists and no join is running, then either reuses the live connection or creates and joins the
 * room, retrying after a delay. The _joiningRoom flag holds back overlapping queries and is
 * cleared on success, on error, or on disconnect.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal class PlayerIOUtility
{
    /// <summary>
    /// Raised on the main thread with the disconnect message whenever the service room drops;
    /// leaving it unset is allowed because it is null-checked before use.
    /// </summary>
    public static Action<string> OnDisconnectFromRoom;
    private const string SERVENV_COMMAND_FLAG = "-servenv";
    /// <summary>
    /// Number of retries after a join whose connection comes back unconnected; with 3, up to four
    /// join attempts are made in total.
    /// </summary>
    private const UInt32 RETRY_ATTEMPTS = 3;
    /// <summary>
    /// Delay passed to WaitCache.GetWait before each retry.
    /// </summary>
    private const float ATTEMPT_INTERVAL = 0.25f;
    public const int MAX_DB_ENTRIES = 1000;
    private const UInt32 NUM_SERVICE_ROOMS = 20;
    public bool quittingApplication;
    private string _playerName;
    private static PlayerIOUtility _instance;
    private PlayerIOClient.Connection _currentConnection;
    private bool _joiningRoom;
    private string _roomhash;

    string _environment = "YOUR-PLAYERIO-GAME-ID";

    /// <summary>
    /// True whenever the chosen environment id contains "production".
    /// </summary>
    public bool isLiveEnvironment { get { return _environment.Contains("production"); } }
    public string EnvironmentId
    {
        get { return _environment; }
    }

    public string ShortEnvironmentId

    {
        // Returns the text before the first '-', so "game-abc" gives "game"; an id with no '-'
        // makes IndexOf return -1 and Substring throw ArgumentOutOfRangeException.
        get { return _environment.Substring(0, _environment.IndexOf("-")); }
    }

    public static PlayerIOUtility Instance
	{
		get {
            // The first access builds the instance, and building it is what resolves the
            // environment id.
            if( _instance == null ) {
                InitInstance();
            }
            return _instance;
        }
	}

	/// <summary>
	/// Set only through Start; WaitForClient polls this until it is non-null.
	/// </summary>
	public PlayerIOClient.Client client { get; private set;}

	public bool isConnected {
		get
        {
            // Reflects only the service-room connection, not whether the client itself is signed
            // in.
            return _currentConnection != null && _currentConnection.Connected;
        }
	}

	public string MyPlayerName {
		get
        {
            return _playerName;
		}
	}

    public string joinKey = string.Empty;

    /// <summary>
    /// Resolves the environment id, letting the command line win over ServEnv.
    /// </summary>
    private PlayerIOUtility()
    {
        bool servenvArgFound = false;
        String[] cmdArgs = Environment.GetCommandLineArgs();

        for (int i = 0; i < cmdArgs.Length; ++i)
        {
            // The argument right after the flag is taken as the environment, so ["game.exe",
            // "-servenv", "x-production"] yields "x-production"; if the flag is last, the default
            // id is kept and ServEnv is not consulted.
            if (servenvArgFound)
            {
                Utility.Console.Log("servenv commandline arg found: " + cmdArgs[i]);

                _environment = cmdArgs[i];
                break;
            }
            else if (cmdArgs[i].CompareTo(SERVENV_COMMAND_FLAG) == 0)
            {
                servenvArgFound = true;
            }
        }
        // ServEnv is read only when the flag never appeared.
        if (!servenvArgFound)
        {
            string serverEnv;
            if (ServEnv.Exists() && ServEnv.TryGetValue("PlayerIOGame", out serverEnv))
            {
                _environment = serverEnv;
            }
        }

        // Hex string of the hash of the current UTC tick count.
        _roomhash = DateTime.UtcNow.Ticks.GetHashCode().ToString("X");
    }

    public void Connect(string uname, string password, PlayerIOClient.Callback<PlayerIOClient.Client> onSuccess, PlayerIOClient.Callback<PlayerIOClient.PlayerIOError> onFail)
    {
        // Simple-user credentials, sent to Authenticate on the "public" connection.
        var authArguments = new Dictionary<string, string>
        {
            {"username", uname},
            {"password", password},
            {"secureSimpleUserPasswordsOverHttp", "true"}
        };

        PlayerIOClient.PlayerIO.Authenticate(
            _environment,
            "public",
            authArguments,
            null,
            (client) => {
                Utility.Console.Log("Successfully connected");
                // The player name is ConnectUserId with its first six characters removed.
                _playerName = client.ConnectUserId.Remove(0, 6);
                // Start runs before onSuccess so the callback, and any WaitForClient loops,
                // already see the stored client.
                Start(client);
                onSuccess(client);
            },
            onFail
            );
    }

    public void Connect(string uname, string connectionID ,string key, PlayerIOClient.Callback<PlayerIOClient.Client> onSuccess, PlayerIOClient.Callback<PlayerIOClient.PlayerIOError> onFail)
	{
		// Connects with an auth value computed from the user name and key by CalcAuth; here the
		// whole ConnectUserId becomes the player name.
		PlayerIOClient.PlayerIO.Connect(
			_environment,
			connectionID,
			uname,
			PlayerIOClient.PlayerIO.CalcAuth(uname, key),
			null,
			null,
			(client) => {
				_playerName = client.ConnectUserId;
				Start ( client );
				onSuccess( client );
			},
			onFail
		);
	}

	public void RecoverPassword (string username, PlayerIOClient.Callback onSuccess, PlayerIOClient.Callback<PlayerIOClient.PlayerIOError> onFail)
	{
		Utility.Console.SystemLog( "requesting password recovery for " + username );
		PlayerIOClient.PlayerIO.QuickConnect.SimpleRecoverPassword (
			_environment,
			username,
			onSuccess,
			onFail
		);
	}

    /// <summary>
    /// Runs the action once a client exists; Start then re-stores that same client before the
    /// action is called.
    /// </summary>
    public void WaitForClientToBeReady(Action<PlayerIOClient.Client> action)
    {
        TaskRunner.Instance.Run(WaitForClient(
        (client) =>
        {
            Start(client);
            action(client);
        }));
    }

    /// <summary>
    /// Errors from creating the room reach onError with true as the second argument.
    /// </summary>
    public void QueryWebService(Action<WebServiceConnection> onSessionCreated, Action<Exception, bool> onError)
    {
        TaskRunner.Instance.Run(WaitForClient(
        (client =>
        {
            TaskRunner.Instance.Run(WaitWhileJoining(() =>
            {
                // A live connection is reused; otherwise a new join starts, and only after any
                // join already in flight has finished.
                if (_currentConnection == null || !_currentConnection.Connected)
                {
                    JoinServiceRoom(client, onSessionCreated, (e) => onError(e, true));
                }
                else
                {
                    onSessionCreated(new WebServiceConnection(_currentConnection, client));
                }
            }));
        })));
    }

    private void SetupConnection(PlayerIOClient.Client client,  Action<WebServiceConnection> success, PlayerIOClient.Connection connection)
    {
        Utility.Console.Log("Web Service Room successfuly joined");

        _currentConnection = connection;
        // OnRoomDisconnect clears _currentConnection, so the next query joins again.
        _currentConnection.AddOnDisconnect(OnRoomDisconnect);

        success(new WebServiceConnection(connection, client));
    }

    private void JoinServiceRoom(PlayerIOClient.Client client, Action<WebServiceConnection> success, Action<Exception> onError)
    {
        // The room id is tied to the user, so repeated joins by one user target the same room.
        var roomName = "service-room_" + client.ConnectUserId;

        CreateJoinServiceRoom(roomName, client, success, onError);
    }

    private void CreateJoinServiceRoom(string roomName, PlayerIOClient.Client client, Action<WebServiceConnection> success, Action<Exception> onError, UInt32 retryAttempts = RETRY_ATTEMPTS)
    {
        Utility.Console.Log("SystemLog to create/join Service Room");
        // During maintenance nothing is attempted, and neither callback is invoked.
        if (!MaintenanceMode.Instance.isMaintenance)
        {
            // Set before the asynchronous call so that WaitWhileJoining holds any later query
            // until this one resolves.
            _joiningRoom = true;

            // The anti-cheat GUID, encoded as Base64, is sent along with joinKey as join data.
            var eacGuid = Convert.ToBase64String(EasyAntiCheatClient.GetGUID());
            client.Multiplayer.CreateJoinRoom(roomName, "WebService", true, null, new Dictionary<string, string>()
            {
                { "eactoken", eacGuid },
                { "joinKey", joinKey }
            },
            connection =>
            {
                Utility.Console.Log("Service room Created");

                // Detaches the handler from the previous connection so its later disconnect cannot
                // null out the new one.
                if (_currentConnection != null)
                {
                    _currentConnection.OnDisconnect -= OnRoomDisconnect;
                }

                if (!connection.Connected)
                {
                    // Retries run with a decreasing count: 3, 2, 1, then at 0 the "Room is not
                    // joinable" error is reported, and _joiningRoom stays true throughout.
                    if (retryAttempts != 0)
                    {
                        TaskRunner.Instance.Run(RetryAfterDelay(roomName, client, success, onError, retryAttempts));
                    }
                    else
                    {
                        OnJoiningWebServiceRoomError(onError, new Exception("Room is not joinable"), roomName);
                    }
                }
                else
                {
                    // Maintenance mode receives the connection before the success callback runs.
                    MaintenanceMode.Instance.SetupNewConnection(connection);
                    SetupConnection(client, success, connection);
                    // Cleared only after the success callback has already run.
                    _joiningRoom = false;
                }
            },
            error =>
            {
                OnJoiningWebServiceRoomError(onError, error, roomName);
            });
        }
    }

    private IEnumerable RetryAfterDelay(string roomName, PlayerIOClient.Client client, Action<WebServiceConnection> success, Action<Exception> onError, UInt32 retryAttempts)
    {
        yield return WaitCache.GetWait(ATTEMPT_INTERVAL);
        Utility.Console.Log("Joining service room failed - retrying");
        // The pre-decrement passes the reduced count into the next attempt.
        CreateJoinServiceRoom(roomName, client, success, onError, --retryAttempts);
    }

    private void OnJoiningWebServiceRoomError(Action<Exception> onError, Exception error, string roomName)
    {
        // The error callback and the reset of _joiningRoom both run on the main thread, so waiting
        // queries stay held until this queued action executes.
        MainThreadCaller.Instance.PushAction(() =>
        {
            Utility.Console.Log("Error Joining Room: " + roomName + " - " + error);
            onError(error);

            _joiningRoom = false;
        });
    }

    private void OnRoomDisconnect(object sender, string message)
    {
        // State is cleared at once on the disconnecting thread, and only the notification is
        // deferred to the main thread.
        _currentConnection = null;
        _joiningRoom = false;

        MainThreadCaller.Instance.PushAction(() =>
        {
            Utility.Console.LogError("Disconnected from the service room. Error message: " + message);
            if(OnDisconnectFromRoom != null)
            {
                OnDisconnectFromRoom(message);
            }
        });
    }

    /// <summary>
    /// Yields once per runner step until the client property is set.
    /// </summary>
    IEnumerator WaitForClient(Action<PlayerIOClient.Client> action)
    {
        while ( client == null ) {
            yield return null;
        }

        action( client );
    }

    /// <summary>
    /// Yields once per step while a room join is in progress.
    /// </summary>
    IEnumerator WaitWhileJoining(Action action)
    {
        while (_joiningRoom)
        {
            yield return null;
        }

        action();
    }

    void Start(PlayerIOClient.Client client)
    {
        this.client = client;
    }

    static void InitInstance()
    {
        _instance = new PlayerIOUtility();
    }
}
