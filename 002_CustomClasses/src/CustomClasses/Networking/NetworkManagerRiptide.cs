/*
 * Wraps a single Riptide client for the game-server connection. The constructor sets the
 * process-wide payload limit, the log routing, the timeout and the connecting heartbeat, and it
 * subscribes the Connected and game-start handlers. Once OnFrameworkInitialized registers it with
 * TickBehaviour, PhysicsTick pumps the client. OnConnected then copies send-attempt limits from
 * NetworkSettings onto the live connection, and game start shortens the heartbeat.
 * OnFrameworkDestroyed disconnects, unregisters, clears the static Instance and nulls the client;
 * PeerType tolerates that null.
 */
using Utility;
using Svelto.Context;
using Simulation;
using Framework.Tick;
using UnityEngine;
using Riptide;
using Riptide.Utils;

namespace CustomClasses.Networking
{
    /// <summary>
    /// Implements INetworkManager using Riptide networking framework
    /// </summary>
    internal class NetworkManagerRiptide : INetworkManager, IWaitForFrameworkInitialization, IWaitForFrameworkDestruction, IPhysicallyTickable
    {
        /// <summary>
        /// The only client this manager uses; created in the constructor and set to null in
        /// OnFrameworkDestroyed.
        /// </summary>
        Riptide.Client _client;
        public Riptide.Client Client => _client;

        /// <summary>
        /// Assigned both in the constructor and in OnFrameworkInitialized, and cleared on
        /// destruction only while it still points at this object.
        /// </summary>
        public static NetworkManagerRiptide Instance;

        /// <summary>
        /// Runs for each successful connection, so settings loaded into NetworkSettings before
        /// connecting apply to that connection.
        /// </summary>
        void OnConnected(object sender, System.EventArgs e)
        {
            Console.SystemLog("[NetworkManagerRiptide] Connected to game server");

            // Custom settings
            _client.Connection.CanQualityDisconnect = NetworkSettings.PoorConnectionDisconnect;
            _client.Connection.MaxSendAttempts = NetworkSettings.MaxSendAttempts;
            _client.Connection.MaxAvgSendAttempts = NetworkSettings.MaxAvgSendAttempts;
            _client.Connection.AvgSendAttemptsResilience = NetworkSettings.AvgSendAttemptsResilience;

            // The effective settings are printed only for dev accounts.
            if (ModerationData.IsDev)
            {
                NetworkSettings.PrintToLog();
            }
        }

        /// <summary>
        /// Called through GameStartDispatcher; switches the heartbeat from 3000 ms to 1000 ms for
        /// battle.
        /// </summary>
        void OnGameStart()
        {
            _client.HeartbeatInterval = NetworkSettings.BATTLE_HEARTBEAT_INTERVAL_MS;
        }

        public float RTT => _client.RTT;

        /// <summary>
        /// Null is checked first because the client is discarded on framework destruction;
        /// connected wins over connecting.
        /// </summary>
        public NetworkPeerType PeerType
        {
            get
            {
                if (_client == null) { return NetworkPeerType.Disconnected; }
                if (_client.IsConnected) { return NetworkPeerType.Client; }
                if (_client.IsConnecting) { return NetworkPeerType.Connecting; }

                return NetworkPeerType.Disconnected;
            }
        }

        public NetworkManagerRiptide(GameStartDispatcher gameStartDispatcher)
        {
            Instance = this;
            // MaxPayloadSize is static on Message, so the 8192-byte limit applies to every Riptide
            // message in the process.
            Message.MaxPayloadSize = NetworkSettings.MAX_PAYLOAD_SIZE_BYTES;
            // Debug and info output both go to Console.Log; the last argument turns off
            // timestamps.
            RiptideLogger.Initialize(Console.Log, Console.Log, Console.LogWarning, Console.LogError, false);

            _client = new Riptide.Client("Riptide Client");
            _client.TimeoutTime = NetworkSettings.TimeoutTime;
            _client.HeartbeatInterval = NetworkSettings.CONNECTING_HEARTBEAT_INTERVAL_MS; // default heartbeat while connecting
            _client.Connected += OnConnected;
            gameStartDispatcher.Register(OnGameStart); // at game start, we will change the heartbeat interval
        }

        public NetworkConnectionError Connect(string ip, int port)
        {
            if (ip == "localhost") { ip = "127.0.0.1"; } // "localhost" makes Riptide Client hang for a while
            var connected = _client.Connect(string.Format("{0}:{1}", ip, port), NetworkSettings.MaxConnectionAttempts);

            if (connected)
            {
                return NetworkConnectionError.NoError;
            }
            return NetworkConnectionError.ConnectionFailed;
        }

        public void Disconnect()
        {
            // While the client is still connecting, this branch is not taken and nothing is
            // disconnected; only the warning is logged.
            if (_client != null && _client.IsConnected)
            {
                Console.SystemLog("[NetworkManagerRiptide] Disconnect() called");
                _client.Disconnect();
            }
            else
            {
                Console.LogWarning("[NetworkManagerRiptide] Disconnect() called, but we're not connected");
            }
        }

        /// <summary>
        ///  IPhysicallyTickable
        /// </summary>
        #region IPhysicallyTickable

        public void PhysicsTick(float deltaSec)
        {
            // Update processes received data and raises Riptide events, so OnConnected is invoked
            // from within this physics tick.
            _client.Update();
        }
        #endregion

        /// <summary>
        /// IWaitForFrameworkInitialization
        /// </summary>
        #region IWaitForFrameworkInitialization
        public void OnFrameworkInitialized()
        {
            // The client is pumped only after this registration.
            TickBehaviour.Instance.AddPhysical(this);
            Instance = this;
        }

        public void OnFrameworkDestroyed()
        {
            // Disconnect is called without a state check before the client reference is dropped.
            _client.Disconnect();
            TickBehaviour.Instance.RemovePhysical(this);
            if (Instance == this)
            {
                Instance = null;
            }
            _client = null;
        }
        #endregion
    }
}
