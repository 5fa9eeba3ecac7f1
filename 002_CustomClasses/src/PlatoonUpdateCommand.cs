/*
 * A command that holds one Platoon and, when executed, passes it to every injected listener in a
 * fixed order. The listeners are the ready-for-battle display, chat, the availability checks for
 * the challenge, megaboss, normal, classic and match modes, and load balancing. All injected
 * properties must be set before Execute, because none are checked for null.
 */
using Svelto.Command;
using Svelto.IoC;

internal sealed class PlatoonUpdateCommand : ICommand
{
	private Platoon _platoon;

	[Inject(true)]
	internal PlatoonReadyForBattleDisplay platoonReadyForBattleDisplay { private get; set; }

	[Inject(true)]
	internal ChatController chatController { private get; set; }

	[Inject(true)]
	internal Mothership.ChallengeBattleAvailability challengeBattleAvailability { private get; set; }

	[Inject(true)]
	internal MegabossBattleAvailability megabossBattleAvailability { private get; set; }

	[Inject(true)]
	internal Mothership.ClassicModeAvailability classicModeAvailability { private get; set; }

	[Inject(true)]
	internal Mothership.MatchModeAvailability matchModeAvailability { private get; set; }

	[Inject(true)]
	internal Mothership.NormalBattleAvailability normalBattleAvailability { private get; set; }

	[Inject(true)]
	internal Mothership.LoadBalancing loadBalancing { private get; set; }

	/// <summary>
	/// The platoon is only stored here; no listener sees it until Execute runs.
	/// </summary>
	public PlatoonUpdateCommand(Platoon platoon)
	{
		_platoon = platoon;
	}

	public void Execute()
	{
		platoonReadyForBattleDisplay.PlatoonUpdate(_platoon);
		chatController.PlatoonUpdate(_platoon);
		challengeBattleAvailability.PlatoonUpdate(_platoon);
		megabossBattleAvailability.PlatoonUpdate(_platoon);
		normalBattleAvailability.PlatoonUpdate(_platoon);
		classicModeAvailability.PlatoonUpdate(_platoon);
		matchModeAvailability.PlatoonUpdate(_platoon);
		loadBalancing.PlatoonUpdate(_platoon);
	}
}
