// Stands in for the Steamworks.NET SteamManager behaviour that a game copies into its own scripts: it reports that Steam is not available.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	static SteamManager _instance;

	public static SteamManager Instance
	{
		get
		{
			if (_instance == null)
				new GameObject("SteamManager").AddComponent<SteamManager>();
			return _instance;
		}
	}

	public bool isSteamAvailable { get { return false; } }

	void Awake()
	{
		_instance = this;
	}
}
