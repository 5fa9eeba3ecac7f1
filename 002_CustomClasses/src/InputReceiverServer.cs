/*
 * Collects player input sent to the server and rebroadcasts it to all players in batches. Once
 * dependencies are injected, a built command is pointed back at this object and registered for the
 * server input-change event, and a coroutine starts sending every 0.25 seconds. Between sends,
 * ReceiveInput keeps one pending entry per player. SetDisconnectClient must have registered a
 * timeout watcher for a player before that player's input arrives.
 */
using Svelto.Command;
using Svelto.IoC;
using System;
using System.Collections;
using System.Collections.Generic;

sealed class InputReceiverServer : IInitialize
{
    [Inject(true)]
    public INetworkEventManagerServer networkEventManager { private get; set; }
    [Inject(true)]
    public ICommandFactory commandFactory { private get; set; }

	private Dictionary<int, IDisconnectClientOnTimeOut> _disconnectClients = new Dictionary<int, IDisconnectClientOnTimeOut>();
	private Dictionary<int, PlayerInputChangedDependency> _playerInput = new Dictionary<int, PlayerInputChangedDependency>(30);
    
    public void OnDependenciesInjected()
    {
        var receiveInputCommand = commandFactory.Build<ReceivePlayerInputServerCommand>();
        receiveInputCommand.inputReceiverServer = this;
        networkEventManager.RegisterEvent<PlayerInputChangedDependency>(NetworkEvents.NetworkEvent.OnServerInputChange, receiveInputCommand);
        TaskRunner.Instance.Run(BroadcastInput());
    }

	public void UnregisterPlayer(int playerId)
	{
		IDisconnectClientOnTimeOut disconnectClient;
		if (_disconnectClients.TryGetValue(playerId, out disconnectClient))
		{
			disconnectClient.Disable();
		}
	}

	public void SetDisconnectClient(int ownerId, IDisconnectClientOnTimeOut disconnectClient)
	{
		_disconnectClients[ownerId] = disconnectClient;
	}

	public void ReceiveInput(PlayerInputChangedDependency inputData)
	{
		if (!_playerInput.ContainsKey(inputData.owner))
		{
			_playerInput[inputData.owner] = inputData;
		}
		else
		{
			// Later input in the same window overwrites the stored state but ORs in pulseAR, so a
			// pulse raised by any packet survives until the next broadcast.
			_playerInput[inputData.owner].latestState = inputData.latestState;
			_playerInput[inputData.owner].updateState.pulseAR |= inputData.updateState.pulseAR;
		}

		// Resets this player's timeout; the indexer throws if no watcher was set for this owner.
		_disconnectClients[inputData.owner].NotifyUpdateRecieved();
	}
    
    private IEnumerator BroadcastInput()
    {
        while (true)
        {
            try
            {
                if (_playerInput.Count > 0)
                {
                    var playerInputDependency = new MultiPlayerInputChangedDependency();
                    
                    foreach (KeyValuePair<int, PlayerInputChangedDependency> pair in _playerInput)
                    {
                        playerInputDependency.AddPlayer(pair.Value);
                    }
                    
                    networkEventManager.BroadcastEventToAllPlayers(NetworkEvents.NetworkEvent.OnServerReceivedInputChange, playerInputDependency);
                    
                    // Clearing after the send means a player with no new input in a window is left
                    // out of the next batch.
                    _playerInput.Clear();
                }
            }
            catch (Exception e)
            {
                // Logging instead of rethrowing keeps the loop running for later windows.
                Utility.Console.LogError("BroadcastInput exception: " + e.Message);
            }
            yield return WaitCache.GetWait(0.25f);
        }
    }
}
