/*
 * A MonoBehaviour that runs a lobby connection loop. Callbacks such as OnConnectedCallback,
 * HandleClientError and HandleServerShutdown only store a result or a StringCode and raise a flag.
 * Update consumes each flag once per frame, registering on a successful connection or logging the
 * stored error, and then may retry Connect. ProcessEnterGame parses an "ip:port" reply into
 * LobbyClientUnity's static address fields.
 */
using Framework;
using LobbyServiceLayer.PlayerIO;
using Svelto.IoC;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Assertions;

/// <summary>
/// Obtains and holds data from the lobby.  One of these should be added to each game in the scene hierarchy.
/// </summary>
public sealed class LobbyClientUnityTest : MonoBehaviour, IInitialize
{
    private bool inGame = false;
    private readonly float _connectionRetryDelay = 30f;
    private bool _connectionResult;
    private bool _processConnectedResult;
    private StringCode _errorCode;
    private bool _processError;
    private float _timeSinceLastConnectionAttempt;

    public void OnDependenciesInjected()
    {
    }

    private void Start()
    {
        Connect();
    }

    private void Connect()
    {
    }

    private void Update()
    {
        if (_processConnectedResult)
        {
            // Cleared before processing, so each stored result is handled at most once.
            _processConnectedResult = false;
            ProcessConnectionResult(_connectionResult);
        }

        if (_processError)
        {
            _processError = false;
            Utility.Console.LogError("Error: " + _errorCode.ToString());
        }

        UpdateConnectToLobby();
    }

    private void ProcessConnectionResult(bool success)
    {
        if (success)
        {
            RegisterToLobby();
        }
    }

    public void RegisterToLobby()
    {
    }

    private void UpdateConnectToLobby()
    {
        // Retries only while not connected, with no connection result pending, and after more than
        // 30 seconds of real time since _timeSinceLastConnectionAttempt.
        if (!PlayerIOLobby.Instance.isConnected && !_processConnectedResult && Time.realtimeSinceStartup - _timeSinceLastConnectionAttempt > _connectionRetryDelay)
        {
            Connect();
        }
    }

    public void ProcessServerResponse(byte[] response)
    {
    }

    private void ProgressRegisteredInLobby(byte[] responseData)
    {
        ListenForUpdate();
        RegisterInGame();
    }

    private void RegisterInGame()
    {
    }

    public void ListenForUpdate()
    {
    }

    private void ProcessRegisteredInGame(byte[] responseData)
    {
        string data = Encoding.ASCII.GetString(responseData);
        // The reply is ASCII text in "success:<value>" form; index 1 is read only on success.
        string[] responses = data.Split(':');

        // The comparison is case-sensitive; any other first token raises LOBBY_CONNECTION_LOST.
        if (String.Compare(responses[0], "success") == 0)
        {
            Utility.Console.LogError("Min Players: " + responses[1]);
        }
        else
        {
            _errorCode = StringCode.LOBBY_CONNECTION_LOST;
            _processError = true;
        }
    }

    private void ProcessLobbyTemporarilyUnavailable(byte[] responseData)
    {
        _errorCode = StringCode.LOBBY_TEMPORARILY_UNAVAILABLE;
        _processError = true;
    }

    private void ProcessListeningInLobby(byte[] responseData)
    {
    }

    private void ProcessEnterGame(byte[] responseData)
    {
        string data = Encoding.ASCII.GetString(responseData);
        string[] responses = data.Split(':');
        string ipAddress = responses[0];
        // The text after the first colon must be an integer, or Int32.Parse throws
        // FormatException.
        int port = Int32.Parse(responses[1]);
        LobbyClientUnity.ipAddress = ipAddress;
        LobbyClientUnity.port = port;
    }

    private void ProcessSetLobbyState(byte[] responseData)
    {
    }

    public void OnConnectedCallback(bool success)
    {
        _processConnectedResult = true;
        _connectionResult = success;
    }

    public void UpdateQueuePosition(int queuePosition)
    {
        if (queuePosition == -1)
        {
            Utility.Console.Log("failed to communicate with lobby");
            return;
        }
        Utility.Console.Log("position in queue: " + queuePosition);
    }

    private void ProcessClientException(System.Exception e)
    {
        Utility.Console.LogError("Exception: " + e);
    }

    public void HandleClientError(string errorMessage)
    {
        _errorCode = StringCode.LOBBY_CONNECTION_LOST;
        _processError = true;
    }

    public void HandleServerShutdown()
    {
        _errorCode = StringCode.LOBBY_CONNECTION_LOST;
        _processError = true;
    }

    private bool CanEnterGame(string data, out string ip, out int port)
    {
        bool result = false;
        ip = string.Empty;
        port = -1;
        // Expects "status,ip,port"; with any other number of parts the method returns false with
        // ip empty and port -1.
        string[] responses = data.Split(',');
        if (responses.Length == 3)
        {
            int status = -1;
            ip = responses[1];
            port = -1;

            // The result is true only if both numbers parse, and then only if status equals
            // Status.EnterGame.
            result = Int32.TryParse(responses[0], out status);
            result &= Int32.TryParse(responses[2], out port);
            if (result)
            {
                return (status == (int)Status.EnterGame);
            }
        }
        return result;
    }

    private void EnterGame(string ipAddress, int port)
    {
        // The inGame flag makes repeat calls do nothing after the first one.
        if (!inGame)
        {
            Utility.Console.Log("entered game");
            inGame = true;
        }
    }
}
