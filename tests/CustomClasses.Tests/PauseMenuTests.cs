using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The pause menus (the pause key is the button Quit) and a robot's self-destruct, from the login scene; a menu's button that isn't shown can't be
// clicked (the player exits 3).
public class PauseMenuTests
{
	readonly string _folder = Path.Combine(Path.GetTempPath(), "rc15-pause-" + Guid.NewGuid().ToString("N"));
	// The replay's file name holds the player's name: a name of this test's own.
	readonly string _name = "pm" + Guid.NewGuid().ToString("N").Substring(0, 8);

	string SignIn(params string[] args)
	{
		return SceneStartTests.Run(_folder, new[] { "login", "-name", _name, "-pw", "secret" }.Concat(args).ToArray());
	}

	// A battle of 10 s: a battle arena's teleport cooldown passes at frame 600, the battle ends at 740; a boss battle's, at 700 and after 790.
	static readonly string[] BattleArena = { "-click", "BattleOnlineButton@260" }, BossBattle = { "-key", "SwitchWorldToChallenge@260" };

	string InABattle(string[] mode, params string[] args)
	{
		Environment.SetEnvironmentVariable("RC15_BATTLE_SECONDS", "10");
		try
		{
			return SignIn(new[] { "-frames", "760", "-key", "SwitchWorld@250" }.Concat(mode).Concat(args).ToArray());
		}
		finally
		{
			foreach (string replay in Directory.GetFiles(Path.Combine(SceneStartTests.GameFolder, "Replays"), "*_" + _name + "_*.rc15replay"))
				File.Delete(replay);
		}
	}

	// Continue hides the menu (the key shows it again), Confirm leaves for the mothership.
	[Fact]
	public void PracticePauseMenuContinuesAndGoesBackToTheMothership()
	{
		string output = SignIn("-autosp", "-no-ai", "-frames", "500", "-key", "Quit@300", "-click", "PauseMenu/Continue@310", "-key", "Quit@320",
			"-click", "PauseMenu/Quit@330");
		Assert.Contains("level RC_Mothership", output);
	}

	// Quit opens the exit dialog; its Cancel stays in the battle, its Confirm leaves it; in a boss battle (classic menu) once the cooldown from
	// the battle's start has passed.
	[Fact]
	public void BattlePauseMenuQuitsThroughTheExitDialog()
	{
		string output = InABattle(BattleArena, "-key", "Quit@610", "-click", "PauseMenu/Quit@620", "-click", "ExitPlanetDialog(Clone)/Cancel@630",
			"-key", "Quit@640", "-click", "PauseMenu/Quit@650", "-click", "ExitPlanetDialog(Clone)/Confirm@660");
		Assert.Contains("level RC_Mothership", output);

		output = InABattle(BossBattle, "-key", "Quit@720", "-click", "ClassicPauseMenu/Quit@730", "-click", "ExitPlanetDialog(Clone)/Confirm@740");
		Assert.Contains("level RC_Mothership", output);
	}

	// QuitGame asks; Cancel hides the question, Confirm quits the game (the run ends there).
	[Fact]
	public void MothershipPauseMenuQuitsTheGameOnConfirm()
	{
		string output = SignIn("-frames", "400", "-key", "Quit@200", "-click", "PauseMenu/QuitGame@210", "-click", "QuitConfirmDialog/Cancel@220",
			"-click", "PauseMenu/QuitGame@230", "-click", "QuitConfirmDialog/Confirm@240");
		Assert.Contains("the game quit at frame 240", output);
	}

	// Dead, the pause key shows the spectator's menu; 6 s later the robot is back with spawn protection.
	[Fact]
	public void PracticeSelfDestructRespawnsTheRobot()
	{
		string output = SignIn("-autosp", "-no-ai", "-frames", "1120", "-key", "Quit@800", "-click", "PauseMenu/SelfDestruct@810",
			"-key", "Quit@950", "-click", "SpectatorPauseMenu/Continue@960", "-key", "Quit@1100", "-click", "PauseMenu/Continue@1110");
		Assert.Equal(2, Regex.Matches(output, "Start protection on local player 0").Count);
	}

	// The battle server answers the destroyed robot with its respawn: it can self-destruct again.
	[Fact]
	public void BattleSelfDestructRespawnsTheRobot()
	{
		string output = InABattle(BattleArena, "-key", "Quit@610", "-click", "PauseMenu/SelfDestruct@620", "-key", "Quit@640", "-click", "PauseMenu/SelfDestruct@650");
		Assert.Equal(2, Regex.Matches(output, "SelfDestructClientCommand:PerformVisualDestruction").Count);
	}
}
