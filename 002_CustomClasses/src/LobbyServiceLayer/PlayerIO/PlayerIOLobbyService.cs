/*
 * Keeps a single lobby connection to the PlayerIO multiplayer service and handles joining,
 * retrying and disconnecting. A join first waits for PlayerIOUtility's client to be ready, then
 * for any join already in progress to end. It then asks the ILoadBalancing for the best room of
 * RoomType and joins it. The fields _currentConnection, _joiningRoom and _lobbyRoomId hold the
 * shared state. _joiningRoom is set while a join is in flight, and WaitWhileJoining and
 * DisconnectAfterJoin poll it each frame so joins and disconnects do not overlap. A failed join by
 * a Player is retried after ten seconds with a fresh best-lobby lookup.
 */
using PlayerIOClient;
using System;

namespace LobbyServiceLayer.PlayerIO
{
    partial class PlayerIOLobby
    {
        private static PlayerIOLobby _instance;
        /// <summary>
        /// Created lazily by InitInstance on the first read.
        /// </summary>
        public static PlayerIOLobby Instance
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

        public const string                     RoomType      = "TierScalingLobby2";
        /// <summary>
        /// False both before any join and after OnRoomDisconnect clears the connection.
        /// </summary>
        public bool                             isConnected   => _currentConnection != null && _currentConnection.Connected;
        public string                           lobbyId       => _lobbyRoomId;
        public GameModeType                     lobbyGameType => _lobbyGameType;

        string          _lobbyRoomId   = string.Empty;
        Connection      _currentConnection;
        bool            _joiningRoom;
        GameModeType _lobbyGameType;

        /// <summary>
        /// Read through PlayerIOUtility on each use rather than stored here.
        /// </summary>
        PlayerIOClient.Client                      client => PlayerIOUtility.Instance.client;

        public void JoinLobby
            (
            System.Collections.Generic.Dictionary<string, string>        joinData
          , ILoadBalancing               loadBalancing
          , Action<LobbyConnection>                        onSessionCreated
          , Action<Exception, bool>                      onError
            )
        {
            // Joins as a Player, the client type for which JoinProcedure starts a new join.
            JoinProcedure(joinData, loadBalancing, onSessionCreated, onError, ClientType.Player, null);
        }

        public void GetRoomInfo(Action<RoomInfo[]> onComplete)
        {
            PlayerIOUtility.Instance.WaitForClientToBeReady
                (
                    client =>
                {
                    // Lists rooms of RoomType with no search criteria. The error callback is
                    // empty, so on failure onComplete is never called.
                    client.Multiplayer.ListRooms(RoomType, null, 0, 0,
                        roomInfoArray =>
                        {
                            onComplete(roomInfoArray);
                        }
                        , a => { });
                }
                );
        }

        public void GetBestLobbyForPlatoon
            (
            ILoadBalancing    loadBalancing
          , GameModeType   gameModeType
          , uint platoonTier
          , Action<string>    onComplete
          , Action<string> onBossLobbyRequired
            )
        {
            PlayerIOUtility.Instance.WaitForClientToBeReady
                (
                    client =>
                    {
                        // Forwards to the load balancer only once the client is ready. Choosing
                        // the lobby and deciding which callback fires are left to ILoadBalancing.
                        loadBalancing.GetBestLobbyForPlatoon(client, gameModeType, platoonTier, RoomType, onComplete, onBossLobbyRequired);
                    }
                );
        }

        void JoinProcedure
            (
            System.Collections.Generic.Dictionary<string, string>        joinData
          , ILoadBalancing                loadBalancing
          , Action<LobbyConnection>                        onSessionCreated
          , Action<Exception, bool>                        onError
          , ClientType                                              clientType
          , Action                                                            onRoomNotFound
            )
        {
            PlayerIOUtility.Instance.WaitForClientToBeReady
                (
                    client =>
                {
                    // The WaitWhileJoining coroutine holds the action until a join already in
                    // flight ends. A caller arriving mid-join therefore waits for it and can then
                    // reuse the connection it made.
                    TaskRunner.Instance.Run(WaitWhileJoining
                        (
                            () =>
                        {
                            // When not connected, only a Player starts a new join, and its errors
                            // reach onError with true as the second argument; other client types
                            // get no callback. When connected, the live connection is handed out
                            // in a new LobbyConnection instead of joining again.
                            if (isConnected == false)
                            {
                                if (clientType == ClientType.Player)
                                    JoinLobbyRoom
                                        (
                                            client
                                          , clientType
                                          , loadBalancing
                                          , joinData
                                          , onSessionCreated
                                          , (e) => { onError(e, true); }
                                        );
                            }

                            else
                            {
                                onSessionCreated(new LobbyConnection(_currentConnection, client));
                            }
                        }
                    ));
                }
                );
        }

        void JoinLobbyRoom
            (
            PlayerIOClient.Client                          client
          , ClientType                           clientType
          , ILoadBalancing loadBalancing
          , System.Collections.Generic.Dictionary<string, string>             joinData
          , Action<LobbyConnection>               success
          , Action<Exception>           onError
            )
        {
            // A null joinData is replaced with a new dictionary. Otherwise the caller's own
            // dictionary gains the isPlayer entry.
            if (joinData == null)
                joinData = new System.Collections.Generic.Dictionary<string, string>();

            joinData["isPlayer"] = "true";

            // The load balancer picks the room and reports its name and game mode. JoinRoom stores
            // these as _lobbyRoomId and _lobbyGameType on success.
            loadBalancing.FindBestLobby
                (
                    client
                  , RoomType
                  ,
                        (bestLobbyRoomName, bestLobbyGameMode) =>
                  {
                      if (CustomClasses.ModerationData.IsDev)
                          Utility.Console.Log($"Joining Lobby Room: bestLobbyRoomName: '{ bestLobbyRoomName }', bestLobbyGameMode: {bestLobbyGameMode}");

                      JoinRoom(bestLobbyRoomName, bestLobbyGameMode, clientType, loadBalancing, RoomType, client, joinData, success, onError);
                  }
                );
        }

        void SetupConnection(PlayerIOClient.Client client, Action<LobbyConnection> success, Connection connection)
        {
            Utility.Console.Log("Lobby Room successfuly joined");
            // Stored before success runs, so isConnected is already true inside the callback.
            _currentConnection = connection;

            // When this connection drops, OnRoomDisconnect clears _currentConnection and
            // _joiningRoom.
            connection.AddOnDisconnect(OnRoomDisconnect);

            success(new LobbyConnection(connection, client));
        }

        void JoinRoom
            (
            string                      name
          , GameModeType             lobbyGameType
          , ClientType                       clientType
          , ILoadBalancing loadbalancing
          , string                      type
          , PlayerIOClient.Client                        client
          , System.Collections.Generic.Dictionary<string, string>             joinData
          , Action<LobbyConnection>               success
          , Action<Exception>           onError
            )
        {
            // Under maintenance nothing is sent, neither callback fires and _joiningRoom is cleared.
            if (!MaintenanceMode.Instance.isMaintenance)
            {
                // Marks a join in flight. It is cleared on success below, on a rejected connection
                // through OnJoiningLobbyRoomError, or when a retry is abandoned.
                _joiningRoom = true;
                client.Multiplayer.JoinRoom
                    (
                        name
                      , joinData
                      ,
                            connection =>
                            {
                                // Unhooks the previous connection so that its later disconnect
                                // cannot clear _currentConnection once that points to the new one.
                                if (_currentConnection != null)
                                {
                                    _currentConnection.OnDisconnect -= this.OnRoomDisconnect;
                                }

                                // A join that reports success but has a closed connection is
                                // handled as an error.
                                if (!connection.Connected)
                                {
                                    OnJoiningLobbyRoomError(onError, new Exception("Connected is false on successfully joined room"), name, client);
                                    return;
                                }

                                // Disconnect does not act yet, because DisconnectAfterJoin waits
                                // until _joiningRoom is cleared below. Setup and success therefore
                                // still run on this connection before it is closed.
                                if (loadbalancing.RequiresRejoin(name, lobbyGameType))
                                {
                                    Utility.Console.LogError("Client has just finished connecting to the wrong lobby - disconnecting");
                                    this.Disconnect();
                                }

                                MaintenanceMode.Instance.SetupNewConnection(connection);
                                _lobbyRoomId = name;
                                _lobbyGameType = lobbyGameType;
                                SetupConnection(client, success, connection);
                                _joiningRoom = false;
                            }
                      ,
                            error =>
                            {
                                // A Player retries after 10000 / 1000f = 10 seconds, with
                                // _joiningRoom still set so other joins keep waiting. Other client
                                // types get the error at once.
                                Utility.Console.LogError("Fail to join Lobby: " + error.Message + ", retrying");

                                if (clientType == ClientType.Player)
                                    TaskRunner.Instance.Run(JoinRoomAfterDelayPlayer(10000 / 1000f, loadbalancing, name, type, client, joinData, success, onError));
                                else
                                    onError(error);
                            }
                    );
            }
            else
            {
                _joiningRoom = false;
            }
        }

        void CreateJoinRoom
            (
            string rName
          , GameModeType                       lobbyGameType
          , ClientType                       clientType
          , ILoadBalancing loadbalancing
          , string                      roomType
          , PlayerIOClient.Client                        client
          , System.Collections.Generic.Dictionary<string, string>             joinData
          , Action<LobbyConnection>               success
          , Action<Exception>           onError
            )
        {
            // Under maintenance nothing is sent, and unlike in JoinRoom, _joiningRoom keeps its
            // current value.
            if (!MaintenanceMode.Instance.isMaintenance)
            {
                _joiningRoom = true;
                System.Collections.Generic.Dictionary<string, string> roomData = new System.Collections.Generic.Dictionary<string, string> ();

                // Marks the created room with bossMode set to "true". The caller's joinData is
                // sent separately as join data.
                roomData["bossMode"] = "true";

                // Joins room rName, creating it as a visible room of roomType if it does not
                // exist. Success and error follow JoinRoom's handling, without the rejoin check.
                client.Multiplayer.CreateJoinRoom
                    (
                        rName,
                      roomType,
                      true,
                      roomData,
                      joinData
                      ,
                            connection =>
                            {
                                if (_currentConnection != null)
                                {
                                    _currentConnection.OnDisconnect -= this.OnRoomDisconnect;
                                }

                                if (!connection.Connected)
                                {
                                    OnJoiningLobbyRoomError(onError, new Exception("Connected is false on successfully joined room"), rName, client);
                                    return;
                                }
                                MaintenanceMode.Instance.SetupNewConnection(connection);
                                _lobbyRoomId = rName;
                                _lobbyGameType = lobbyGameType;
                                SetupConnection(client, success, connection);
                                _joiningRoom = false;
                            },
                            error =>
                            {
                                Utility.Console.LogError("Fail to createjoin Lobby: " + error.Message + ", retrying");

                                if (clientType == ClientType.Player)
                                    TaskRunner.Instance.Run(JoinRoomAfterDelayPlayer(10000 / 1000f, loadbalancing, rName, roomType, client, joinData, success, onError));
                                else
                                    onError(error);
                            }

                    );
            }
        }

        System.Collections.IEnumerator JoinRoomAfterDelayPlayer
            (
            float delay
          , ILoadBalancing loadBalancing
          , string name
          , string type
          , PlayerIOClient.Client client
          , System.Collections.Generic.Dictionary<string, string> joinData
          , Action<LobbyConnection> success
          , Action<Exception> onError)
        {
            // Outside the Mothership the retry is abandoned and _joiningRoom is cleared, so
            // waiting joins and disconnects can go ahead.
            if (!WorldSwitching.isMothership)
            {
                _joiningRoom = false;
                yield break;
            }

            // Counts the delay down by each frame's time: 10 seconds at 60 frames per second takes
            // about 600 frames.
            while ((delay -= UnityEngine.Time.deltaTime) > 0f)
            {
                yield return null;
            }

            // JoinLobbyRoom asks the load balancer again, so the retry may go to a different room
            // than the one that failed.
            MainThreadCaller.Instance.PushAction
                (
                    () => JoinLobbyRoom (client, ClientType.Player, loadBalancing, joinData, success, onError)
                );
        }

        void OnJoiningLobbyRoomError
            (
            Action<Exception> onError
          , Exception error
          , string roomName
          , PlayerIOClient.Client client
            )
        {
            // Runs on the main thread, and _joiningRoom is cleared only after onError returns.
            MainThreadCaller.Instance.PushAction(() =>
            {
                Utility.Console.Log("Error Joining Room: " + error.ToString());
                onError(error);
                _joiningRoom = false;
            });
        }

        void OnRoomDisconnect(object sender, string message)
        {
            // Clearing the connection makes isConnected false, so the next JoinProcedure joins
            // afresh.
            _currentConnection = null;
            _joiningRoom = false;
            Utility.Console.LogWarning("Disconnected from the Lobby " + message);
        }

        System.Collections.IEnumerator WaitWhileJoining(Action action)
        {
            // Checked again after each yield, once per frame.
            while (_joiningRoom)
            {
                yield return null;
            }

            action();
        }

        public void Disconnect()
        {
            // Returns at once. The close happens later, after any join in flight has finished.
            TaskRunner.Instance.Run(DisconnectAfterJoin());
        }

        System.Collections.IEnumerator DisconnectAfterJoin()
        {
            while (_joiningRoom)
            {
                yield return null;
            }

            // With no connection there is nothing to close, and the coroutine simply ends.
            if (_currentConnection != null)
            {
                _currentConnection.Disconnect();
            }
        }

        static void InitInstance()
        {
            _instance = new PlayerIOLobby();
        }

        /// <summary>
        /// Only the current connection is hooked here, so a wrapper made while no connection exists
        /// gets no messages from this method.
        /// </summary>
        public LobbyEventWrapper CreateEventListenersWrapper()
        {
            var listener = new LobbyEventWrapper();
            if (_currentConnection != null)//if null it will login when joining a lobby, where the connection is assigned
                _currentConnection.AddOnMessage(listener.OnEvent);

            return listener;
        }
    }
}
