/*
 * Asks a web service for a game version number and reports either onComplete with a number or
 * onFail with a title and message. CheckLatestBuild gets a connection through PlayerIOUtility,
 * OnGetConnection sends a GetGameVersion request and listens for the reply, OnServiceReturn
 * branches on the reply type, and CheckBigDBVersion compares the returned number to 6420. A
 * connection failure, a send timeout, a setup exception or a ServiceError reply all complete with
 * 6420. So onFail is reached only by a ServiceErrorQuitApplication reply or by a returned number
 * above 6420.
 */
using UnityEngine;
using System;

sealed class CheckGameVersion : MonoBehaviour
{
    /// <summary>
    /// Latest awakened instance; OnDestroy clears it only if it still points at the instance being
    /// destroyed, so a newer one stays registered.
    /// </summary>
    internal static CheckGameVersion instance;
    static internal readonly String ERROR_TITLE = "Outdated Game Version\n";
    static internal readonly String ERROR_MESSAGE = "Please run the launcher to update the game.";

    WebServiceConnection _connection;
    /// <summary>
    /// Set true once a returned number exceeds 6420; nothing here resets it.
    /// </summary>
    internal bool outdated = false;

    public GenericErrorDialogue errorDialog;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    internal void CheckLatestBuild(PlayerIOClient.Client client, Action<Int32> onComplete, Action<String, String> onFail)
    {
        PlayerIOUtility.Instance.QueryWebService((connection) =>
        {
            OnGetConnection(connection, onComplete, onFail);
        }, (e, retry) =>
        {
            // A failed connection completes with 6420 instead of calling onFail.
            OnConnectionFail(e, onComplete);
        });
    }

    void OnGetConnection(WebServiceConnection connection, Action<Int32> onComplete, Action<String, String> onFail)
    {
        try
        {

            Utility.Console.Log("CheckGameVersion connection created");

            PlayerIOClient.Message request = PlayerIOClient.Message.Create("GetGameVersion");

            request.Add(11);

            _connection = connection;
            // The listener is attached before the request is sent and routes the reply with the
            // same callbacks passed in.
            _connection.AddMessageListener(new String[] { "GetGameVersion" }, (obj, response) =>
            {
                OnServiceReturn(obj, response, onComplete, onFail);
            });
            // This callback runs on a timeout: it drops the connection and completes with 6420.
            _connection.Send(request, (e) =>
            {
                Utility.Console.LogError("CheckGameVersion timed out");
                _connection = null;

                if (onComplete != null) onComplete(6420);
            });
        }
        catch (Exception e)
        {
            Debug.LogException(e);

            if (onComplete != null) onComplete(6420);
        }
    }

    void OnConnectionFail(Exception e, Action<Int32> onComplete)
    {

        Debug.LogException(e);
        if (onComplete != null) onComplete(6420);
    }

    void OnServiceReturn(object obj, PlayerIOClient.Message mex, Action<Int32> onComplete, Action<String, String> onFail)
    {

        Utility.Console.Log("CheckGameVersion service returned");

        switch (mex.Type)
        {
            case "GetGameVersion":
                {
                    Int32 correctVersionNumber = mex.GetInt(0);
                    // The reply is checked as returned: 6420 is the highest value
                    // accepted.
                    CheckBigDBVersion(correctVersionNumber, onComplete, onFail);
                    break;
                }
            case "ServiceError":
                {
                    String errorMessage = mex.GetString(0);
                    Utility.Console.LogError("CheckGameVersion got an error response " + errorMessage);
                    onComplete(6420);
                    break;
                }
            case "ServiceErrorQuitApplication":
                {
                    String errorMessage = mex.GetString(0);
                    onFail("Check game version failed", errorMessage);
                    break;
                }
        }
        // Runs after every reply type, including unmatched ones, so the connection is released
        // after any reply.
        _connection = null;
    }

    void CheckBigDBVersion(Int32 correctVersionNumber, Action<Int32> onComplete, Action<String, String> onFail)
    {
        try
        {
            // Example: a reply of 6000 completes with 6000, while 6421 sets outdated and calls
            // onFail with ERROR_TITLE and ERROR_MESSAGE.
            if (correctVersionNumber <= 6420)
            {
                if (onComplete != null) onComplete(correctVersionNumber);
            }
            else
            {
                outdated = true;
                if (onFail != null) onFail(ERROR_TITLE, ERROR_MESSAGE);
            }
        }
        catch (Exception e)
        {
            Utility.Console.LogError("Something went wrong during checking of latest build");
            Utility.Console.LogError(e.GetType().ToString());
            Utility.Console.LogError(e.Message);
            Utility.Console.LogError("stack: " + e.StackTrace);
        }
    }
}
