/*
 * Sends operation requests tagged with a fresh GUID parameter and routes each response back to the
 * callback stored under that GUID. A response removes its entry whether or not a callback was
 * found. When no entries remain, the wrapper destroys itself: it raises OnDisconnectedAction once,
 * clears it, and asks the client to drop the wrapper.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections.Generic;

class PhotonRequestWrapper
{
    public event Action OnDisconnectedAction;

    public enum ParameterCode : byte
    {
        Guid = 0,
    }

    protected PhotonClient _client;

    Dictionary<string, Action<OperationResponse>> _opResponseListeners = new Dictionary<string, Action<OperationResponse>>();

    public PhotonRequestWrapper(PhotonClient client)
    {
        _client = client;
    }

    public void Destroy()
    {
        Disconnected();
        _client.RemoveRequestWrapper(this);
    }

    public void Disconnected()
    {
        OnDisconnectedAction?.Invoke();
        // Clearing the event means a second Disconnected or Destroy call notifies no one.
        OnDisconnectedAction = null;
    }

    public void SendRequest(OperationRequest opRequest, Action<OperationResponse> onResponse, Action<Exception> onFailed)
    {
        string guid = Guid.NewGuid().ToString();
        opRequest.Parameters.Add((byte)ParameterCode.Guid, guid);
        AddOpResponseListener(guid, onResponse);
        _client.SendOp(opRequest, onFailed);
    }

    public void OnOperationResponse(OperationResponse operationResponse)
    {
        // The response must carry the Guid parameter that SendRequest added, and the cast expects
        // it to be a string.
        string guid = (string)operationResponse.Parameters[(byte)ParameterCode.Guid];
        if (_opResponseListeners.ContainsKey(guid))
        {
            _opResponseListeners[guid](operationResponse);
        }
        RemoveOpResponseListener(guid);
    }

    void AddOpResponseListener(string guid, Action<OperationResponse> onResponse)
    {
        if (!_opResponseListeners.ContainsKey(guid))
        {
            _opResponseListeners.Add(guid, onResponse);
            return;
        }
        _opResponseListeners[guid] += onResponse;
    }

    void RemoveOpResponseListener(string guid)
    {
        if (_opResponseListeners.ContainsKey(guid))
        {
            _opResponseListeners.Remove(guid);
        }
        if (_opResponseListeners.Count == 0)
            Destroy();
    }
}
