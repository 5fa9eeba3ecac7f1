using Svelto.Context;
using Svelto.IoC;

/// <summary>
/// Watch for changes to robot submissions then tell the server to refresh (rank, itd, mass, cost) values on
/// the multiplayer games lists
/// </summary>
sealed class PlayerRankingController : IWaitForFrameworkDestruction, IInitialize
{
    [Inject(true)] internal GaragePresenter garage { private get; set; }
    [Inject(true)] internal AutoSaveController autoSaveController { private get; set; }
    [Inject(true)] internal ChatController chatController { private get; set; }

    public void OnDependenciesInjected()
    {
        // Two overloads let one handler name subscribe to events with and without a slot id. Every
        // change triggers the same refresh.
        garage.OnInitialMachineBuilt += SendRefreshPlayerMessage;
        garage.OnGarageSlotDataUpdated += SendRefreshPlayerMessage;
        autoSaveController.OnRobotSaveSuccess += SendRefreshPlayerMessage;
    }

    public void OnFrameworkDestroyed()
    {
        // Removal must use the same method groups that were added, or the handlers stay attached.
        garage.OnInitialMachineBuilt -= SendRefreshPlayerMessage;
        garage.OnGarageSlotDataUpdated -= SendRefreshPlayerMessage;
        autoSaveController.OnRobotSaveSuccess -= SendRefreshPlayerMessage;
    }

    // Tell the server to read a new player inventory and recalc stats
    void SendRefreshPlayerMessage()
    {
        chatController.SendRefreshPlayerMessage();
    }

    // Tell the server to read a new player inventory and recalc stats
    void SendRefreshPlayerMessage(uint garageSlotId)
    {
        // The slot id is ignored, so a change to any slot refreshes the whole player.
        chatController.SendRefreshPlayerMessage();
    }
}
