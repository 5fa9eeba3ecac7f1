/*
 * Gives one lazily created instance whose query builds a web services client once, under the
 * current PlayerIO player name, and has it create a request wrapper with the given callbacks.
 */
using System;
using System.Collections;
using ExitGames.Client.Photon;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;

//Is used to access Photon networking services
internal sealed class PhotonWebServicesUtility: PhotonUtility
{
	//Static Instance created on first access
	private static PhotonWebServicesUtility instance;
	public static PhotonWebServicesUtility Instance 
	{
		get
		{
			if (instance == null) instance = new PhotonWebServicesUtility();
			return instance;
		}
	}
	/// <summary>
	/// Private, so Instance is the only way to get an object.
	/// </summary>
	private PhotonWebServicesUtility() {}

	//Public Methods
	public void QueryWebServicesService(Action<PhotonRequestWrapper> onConnected, Action<Exception> onFailed)
	{
		// Later queries reuse the first client, keeping the player name it was created with.
		if (_photonClient == null)
			_photonClient = new WebServicesClient(PlayerIOUtility.Instance.MyPlayerName);
		_photonClient.CreateRequestWrapper(onConnected, onFailed);
	}
}
