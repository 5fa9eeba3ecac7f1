/*
 * Shows the lobby countdown text for the injected state on the game-start presenter.
 * WaitingForPlayers is shown for 15 seconds; every other state passes -1 as the duration.
 */
using UnityEngine;

using Svelto.Command;
using Svelto.IoC;

internal sealed class SetLobbyCountdownStateCommand : ICommand, IInjectableCommand
{
	private CustomClasses.LobbyCountdownStateDependency _dependency;
	[Inject(true)] public LobbyGameStartPresenter lobbyGameStartPresenter { private get; set; }

	public ICommand Inject<T>(T dependency)
	{
		_dependency = dependency as CustomClasses.LobbyCountdownStateDependency;
		return this;
	}
	
	public void Execute()
	{
		// Execute reads the state straight from the dependency, so Inject must be called first.
		CustomClasses.LobbyCountdownStateEnum countdownState = _dependency._state;

		int numSecondsVisible = -1;
		
		if (countdownState == CustomClasses.LobbyCountdownStateEnum.WaitingForPlayers)
			numSecondsVisible = 15;
		
		lobbyGameStartPresenter.SetText(CustomClasses.LobbyCountdownStateUtility.GetText(countdownState), numSecondsVisible);
	}
}
