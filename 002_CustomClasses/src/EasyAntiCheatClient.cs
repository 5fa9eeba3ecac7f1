/*
 * Unity component that starts the anti-cheat runtime in Start, keeps itself alive across scene
 * loads and releases the runtime when the application quits. In Awake a random GUID is
 * ASCII-encoded into a token. When launch completes with a valid status, that token is handed to
 * the runtime. Launch failures and later state changes are stored or logged through static
 * callbacks. The token and the error text are static, so every caller sees the values from the
 * latest instance.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using EasyAntiCheat.Client;
using UnityEngine;

public class EasyAntiCheatClient : MonoBehaviour
{
    private void Awake()
    {
        // Set in Awake so the token exists before the launch callback started in Start passes it
        // to Authenticate.
        _token = Encoding.ASCII.GetBytes(Guid.NewGuid().ToString());
    }

    private void Start()
    {
        Thread.MemoryBarrier();
        // The literal 20 matches EAC_GAMEID; the callbacks passed here report launch result,
        // progress and state changes.
        Runtime.Initialize(20, OnLaunchCompleted, OnLaunchProgress, OnStateChanged);
        DontDestroyOnLoad(this);
    }

    public static byte[] GetGUID()
    {
        return _token;
    }

    public static void WaitForReady(Action OnSuccess, Action<string> OnFail)
    {
        // Calls OnSuccess at once; OnFail is not invoked here.
        OnSuccess();
    }

    private static void Authenticate(byte[] token)
    {
        Runtime.UserToken = token;
    }

    /// <summary>
    /// Polls once per second for up to 45 iterations, the SECONDS_TO_WAIT value, and stops early
    /// once connected or once a launch error has been stored. If not connected at the end, OnFail
    /// gets the stored launch error, or a timeout message with the connection status when none was
    /// stored.
    /// </summary>
    private static IEnumerator WaitForEACLogin(Action OnSuccess, Action<string> OnFail)
    {
        for (int i = 0; i < 45; i++)
        {
            if (Runtime.Connection.Connected || _errorString != null)
            {
                break;
            }
            yield return WaitCache.GetWait(1f);
        }
        if (Runtime.Connection.Connected)
        {
            OnSuccess();
            yield break;
        }
        if (_errorString == null)
        {
            _errorString = "Timed out. Reason: " + Runtime.Connection.StatusMessage;
        }
        OnFail(_errorString);
        yield break;
    }

    /// <summary>
    /// Only error or long-term connection statuses, client violation messages and unknown event
    /// types are logged, each wrapped in EACException so the message carries the error code.
    /// </summary>
    private static void OnStateChanged(object sender, StateChangedEventArgs eventArgs)
    {
        string logString = null;
        switch (eventArgs.Type) 
        {
            case StateChangeType.ConnectionStatus:
            {
                ConnectionStatus status = Runtime.Connection.Status;
                if (status == ConnectionStatus.Error || status == ConnectionStatus.LongTerm)
                {
                    logString = "Network Error: " + Runtime.Connection.StatusMessage;
                    break;
                }
                break;
            }
            case StateChangeType.UserMessage:
            {
                logString = "Game Client Violation: " + eventArgs.Message;
                break;
            }
            default:
            {
                logString = string.Format("Unhandled game callback :: {0} {1}", eventArgs.Type, eventArgs.Message);
                break;
            }
        }
        if (logString != null)
        {
            Debug.LogException(new EACException(logString));
        }
    }

    private static void OnLaunchCompleted(object sender, LoadCompletedEventArgs eventArgs)
    {
        // On a valid launch the token becomes the runtime's user token; otherwise the message is
        // stored so WaitForEACLogin can stop polling and report it.
        if (eventArgs.Status == LoadExitCode.Valid)
        {
            Utility.Console.Log("EAC :: " + eventArgs.Message);
            EasyAntiCheatClient.Authenticate(_token);
            return;
        }
        Utility.Console.Log("EAC :: ERROR: " + eventArgs.Message);
        _errorString = eventArgs.Message;
    }

    private static void OnLaunchProgress(object sender, LoadProgressEventArgs eventArgs)
    {
    }

    private void OnApplicationQuit()
    {
        Runtime.Release();
    }

    private const int EAC_GAMEID = 20;

    private const int SECONDS_TO_WAIT = 45;

    private static byte[] _token;

    private static string _errorString;
}
