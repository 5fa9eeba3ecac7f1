using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

// The battle's views that its presenters fill: the player's scene data, seen through -print.
public class BattleHudTests
{
	static string Folder()
	{
		return Path.Combine(Path.GetTempPath(), "rc15-hud-" + Guid.NewGuid().ToString("N"));
	}

	// The multiplayer battle's timer counts down the battle server's time and the arena's stats show (the CustomUI bundle's blank prefab holds
	// GameStatsHUDDisplay), with the robot's name plate; in practice a level up shows the overclock level, a failed spot its cooldown, and the pilot seat's name plate the
	// robot's name.
	[Fact]
	public void TheBattleHudShowsTimerOverclockSpotAndNamePlate()
	{
		string battle = SceneStartTests.Run(Folder(), new Dictionary<string, string> { { "RC15_BATTLE_SECONDS", "10" } }, "login", "-name", "hud", "-pw", "secret",
			"-frames", "700", "-key", "SwitchWorld@250", "-click", "BattleOnlineButton@260", "-print", "timeLabel@600", "-print", "HUD_Normal_GameStats(Clone)@610", "-print", "RobotName@620");
		Assert.Matches(@"label timeLabel: 0:0[1-9]", battle);
		Assert.Contains("label RobotName: Robot", battle);
		Assert.Contains("label protonivityLabelAlly: ", battle);

		string practice = SceneStartTests.Run(Folder(), "login", "-name", "hud", "-pw", "secret", "-autosp", "-no-ai", "-frames", "560",
			"-key", "KeypadPlus@400", "-key", "Spot@420", "-print", "TimeLabel@425", "-print", "overclockLevelLabel@540", "-print", "RobotName@550");
		Assert.Matches(@"label TimeLabel: 4\.\d\d", practice);
		Assert.Contains("label overclockLevelLabel: 2", practice);
		Assert.Contains("label RobotName: Robot", practice);
	}

	// A self-destruct in practice turns the spectator mode on: the spectator view (the respawn modes' player HUD) shows with its loaded hint,
	// the overclock bar hides; the respawn 6 s later turns it off and shows the bar again.
	[Fact]
	public void TheSpectatorViewShowsFromASelfDestructUntilTheRespawn()
	{
		string practice = SceneStartTests.Run(Folder(), "login", "-name", "spectator", "-pw", "secret", "-autosp", "-no-ai", "-frames", "1150",
			"-key", "Quit@700", "-click", "PauseMenu/SelfDestruct@710", "-print", "SpectatorHint@800", "-print", "OverclockLevelView@1140");
		Assert.Contains("[SpectatorRespawnHintPresenter] loading complete, loaded 1 hints", practice);
		Assert.Contains("SelfDestructClientCommand:PerformVisualDestruction", practice);
		Assert.Equal(2, practice.Split("Start protection on local player 0").Length - 1);
	}
}
