// Stands in for the game's Photon service connection: no Photon server is reachable, so every connection and request fails through the callers' error paths.
using System;
using ExitGames.Client.Photon;

/// <summary>
/// A connection to one of the game's Photon services for one player. It hands out request and
/// event wrappers once connected; here it never connects, so it never hands one out.
/// </summary>
internal class PhotonClient
{
	protected readonly string _playerName;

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
		get { return false; }
	}

	public void CreateRequestWrapper(Action<PhotonRequestWrapper> onConnected, Action<Exception> onFailed)
	{
		onFailed(NotReachable());
	}

	public void CreateEventConnection(Action<PhotonEventWrapper> onConnected, Action<Exception> onFailed)
	{
		onFailed(NotReachable());
	}

	public void SendOp(OperationRequest request, Action<Exception> onFailed)
	{
		onFailed(NotReachable());
	}

	public void RemoveRequestWrapper(PhotonRequestWrapper wrapper)
	{
	}

	public void RemoveEventWrapper(PhotonEventWrapper wrapper)
	{
	}

	Exception NotReachable()
	{
		return new Exception(serviceName + " service is not reachable");
	}
}
