/*
 * Switches on every object in gameObjects once the lobby's initial GUI has closed. If the GUI
 * closed before Start runs, this happens at once; otherwise it waits for the presenter's close
 * event.
 */
using UnityEngine;
using Svelto.IoC;

public sealed class ActivateGameObjectsOnGameStarted : MonoBehaviour
{
	public GameObject[] gameObjects;

	[Inject(true)]
	internal LobbyGameStartPresenter lobbyPresenter { private get; set; }
	
	public void Start()
	{
		if (lobbyPresenter.hasBeenClosed)
			OnSpawn();
		else
			lobbyPresenter.OnInitialLobbyGuiClose += OnSpawn;
	}

	private void OnSpawn()
	{
		foreach (var gameObject in gameObjects)
		{
			gameObject.SetActive(true);
		}
	}
	
}
