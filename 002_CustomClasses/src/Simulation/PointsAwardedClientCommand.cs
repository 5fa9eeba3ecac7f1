/*
 * Applies a point award on the client outside replay playback. It scales the basic points by the
 * premium bonus when the player has a subscription and passes the result to the level-advancement
 * controller. It logs a pickup analytics event, then asks the lobby service for the expected
 * players list and logs the award again with the local player's tier once that list arrives.
 * Inject must run before Execute, since Execute reads the dependency that Inject stores.
 */
namespace Simulation
{
    internal sealed class PointsAwardedClientCommand : Svelto.Command.ICommand, Svelto.Command.IInjectableCommand
    {
        private PointsAwardedClientCommandDependency _dependency;

        [Svelto.IoC.Inject(true)]
        internal IPlayerLevelAdvancementController
           playerLevelAdvancementController { private get; set; }

        [Svelto.IoC.Inject(true)]
        internal PremiumMembership premiumMembership { private get; set; }

        [Svelto.IoC.Inject(true)]
        internal LobbyServiceLayer.ILobbyRequestFactory lobbyServiceFactory { private get; set; }

        public Svelto.Command.ICommand Inject<T>(T dependency)
        {
            // A dependency of any other type leaves _dependency null.
            _dependency = dependency as PointsAwardedClientCommandDependency;
            return this;
        }

        public void Execute()
        {
            if (WorldSwitching.GetGameState() == GameState.SimulationReplay)
            {
                Utility.Console.LogError("PointsAwardedClientCommand should not be executed in a replay playback");
                return;
            }

	    uint awardedPoints = _dependency.awardedBasicPoints;
	    if(premiumMembership.hasSubscription)
	    {
		// premiumPercBonus is a percentage: a bonus of 25 gives a multiplier of 1.25, so 100 basic
		// points become 125 after rounding.
		float premiumMul = 1f + premiumMembership.premiumPercBonus * 0.01f;
		awardedPoints  = (uint)UnityEngine.Mathf.Round(awardedPoints * premiumMul);
	    }

            playerLevelAdvancementController.ServerAwardedRP(awardedPoints);

	    AnalyticsEvent.BI_RPPickup(awardedPoints);

	    LobbyServiceLayer.IRetrieveExpectedPlayersListRequest retrieveExpectedListRequest = lobbyServiceFactory.Create<LobbyServiceLayer.IRetrieveExpectedPlayersListRequest>();

	    retrieveExpectedListRequest.SetAnswer(new Svelto.ServiceLayer.ServiceAnswer<Svelto.DataStructures.ReadOnlyDictionary<string, LobbyServiceLayer.PlayerDataDependency>>(
		(playerDependencies) =>
		{
		    // Runs when the request answers and looks up the local player by upper-cased name,
		    // using the scaled points captured above.
		    uint tier = playerDependencies[PlayerIOUtility.Instance.MyPlayerName.ToUpper()].tier;
	            AnalyticsEvent.BI_AwardRPDamage(awardedPoints, tier, premiumMembership.hasSubscription);		
		})
	    );

    	    retrieveExpectedListRequest.Execute();
        }
    }
}
