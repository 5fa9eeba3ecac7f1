using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;

/// <summary>
/// A connection to one of the game's Photon services for one player: a peer connected to the
/// service it names. It hands out request and event wrappers once connected, sends their
/// operations and hands every response and event to them.
/// </summary>
internal class PhotonClient : IPhotonPeerListener
{
	const string SERVER_ADDRESS = "localhost:5055";

	protected readonly string _playerName;

	readonly List<PhotonRequestWrapper> _requestWrappers = new List<PhotonRequestWrapper>();
	readonly List<PhotonEventWrapper> _eventWrappers = new List<PhotonEventWrapper>();
	Action _onConnected;
	Action<Exception> _onFailed;
	PhotonPeer _peer;

	public PhotonClient(string playerName)
	{
		_playerName = playerName;
	}

	protected virtual string serviceName
	{
		get { return "Photon"; }
	}

	public bool IsConnectedAndReady
	{
		get { return _peer != null && _peer.PeerState == PeerStateValue.Connected; }
	}

	public void CreateRequestWrapper(Action<PhotonRequestWrapper> onConnected, Action<Exception> onFailed)
	{
		WhenConnected(() =>
		{
			PhotonRequestWrapper wrapper = new PhotonRequestWrapper(this);
			_requestWrappers.Add(wrapper);
			onConnected(wrapper);
		}, onFailed);
	}

	public void CreateEventConnection(Action<PhotonEventWrapper> onConnected, Action<Exception> onFailed)
	{
		WhenConnected(() =>
		{
			PhotonEventWrapper wrapper = new PhotonEventWrapper(this);
			_eventWrappers.Add(wrapper);
			onConnected(wrapper);
		}, onFailed);
	}

	public void SendOp(OperationRequest request, Action<Exception> onFailed)
	{
		if (!IsConnectedAndReady || !_peer.OpCustom(request.OperationCode, request.Parameters, true))
			onFailed(NotReachable());
	}

	public void RemoveRequestWrapper(PhotonRequestWrapper wrapper)
	{
		_requestWrappers.Remove(wrapper);
	}

	public void RemoveEventWrapper(PhotonEventWrapper wrapper)
	{
		_eventWrappers.Remove(wrapper);
	}

	/// <summary>
	/// The first caller starts the peer's connection; the peer is serviced every frame while it
	/// is this client's.
	/// </summary>
	void WhenConnected(Action onConnected, Action<Exception> onFailed)
	{
		if (IsConnectedAndReady)
		{
			onConnected();
			return;
		}
		_onConnected += onConnected;
		_onFailed += onFailed;
		if (_peer != null)
			return;
		_peer = new PhotonPeer(this, ConnectionProtocol.Udp);
		_peer.Connect(SERVER_ADDRESS, serviceName);
		TaskRunner.Instance.Run(Service(_peer));
	}

	IEnumerator Service(PhotonPeer peer)
	{
		while (peer == _peer)
		{
			peer.Service();
			yield return null;
		}
	}

	public void OnStatusChanged(StatusCode statusCode)
	{
		Action onConnected = _onConnected;
		Action<Exception> onFailed = _onFailed;
		_onConnected = null;
		_onFailed = null;
		if (statusCode == StatusCode.Connect)
		{
			if (onConnected != null)
				onConnected();
			return;
		}
		_peer = null;
		foreach (PhotonRequestWrapper wrapper in _requestWrappers.ToArray())
			wrapper.Disconnected();
		foreach (PhotonEventWrapper wrapper in _eventWrappers.ToArray())
			wrapper.Disconnected();
		if (onFailed != null)
			onFailed(NotReachable());
	}

	/// <summary>
	/// Every wrapper gets the response; the one that sent it knows it by its guid.
	/// </summary>
	public void OnOperationResponse(OperationResponse operationResponse)
	{
		foreach (PhotonRequestWrapper wrapper in _requestWrappers.ToArray())
			wrapper.OnOperationResponse(operationResponse);
	}

	public void OnEvent(EventData eventData)
	{
		foreach (PhotonEventWrapper wrapper in _eventWrappers.ToArray())
			wrapper.OnEvent(eventData);
	}

	Exception NotReachable()
	{
		return new Exception(serviceName + " service is not reachable");
	}
}
