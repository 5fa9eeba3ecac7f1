using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// Alternate robots from the login scene: chosen in the garage's robot selector, switched to in a multiplayer battle (a garage of two robots,
// "Robot" in bay 01 and "Second" in bay 02).
public class RobotSwitchingTests
{
	readonly string _folder = Path.Combine(Path.GetTempPath(), "rc15-switch-" + Guid.NewGuid().ToString("N"));
	// The replay's file name holds the player's name: a name of this test's own.
	readonly string _name = "sw" + Guid.NewGuid().ToString("N").Substring(0, 8);

	string SignIn(Dictionary<string, string> settings, params string[] args)
	{
		return SceneStartTests.Run(_folder, settings, new[] { "login", "-name", _name, "-pw", "secret" }.Concat(args).ToArray());
	}

	string Store(string key, string value = null)
	{
		string file = Path.Combine(_folder, "ServerStore", _name, key);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		if (value != null)
			File.WriteAllText(file, value);
		return File.ReadAllText(file).Trim();
	}

	// With bay 02 current, a click on the first alternate's button stores bay 02 there; the next run shows it chosen, and its clear button stores none.
	[Fact]
	public void AnAlternateIsChosenAndClearedInTheGarage()
	{
		GarageBayTests.SeedTwoRobots(_folder, _name);
		var none = new Dictionary<string, string>();
		SignIn(none, "-frames", "350", "-key", "ToggleGarage@250", "-click", "Second@270", "-click", "No Robot selected@320");
		Assert.Equal("[1,-1,-1]", Store("altMachines"));

		string output = SignIn(none, "-frames", "350", "-key", "ToggleGarage@250", "-print", "RobotSelectorEditor(Clone)@300",
			"-click", "buttonTemplate(Clone)/clearSelectionButton@320");
		Assert.Contains("label garageBayText: 02\nlabel selfButton: Second\nlabel garageBayText: 00\nlabel selfButton: No Robot selected", output);
		Assert.Equal("[-1,-1,-1]", Store("altMachines"));
	}

	// The battle selector lists the robot and its alternate; picking the alternate and switching destroys the robot and spawns the alternate,
	// whose name plate shows (a team deathmatch: no team base robots whose plates stay blank). The battle's replay plays the switch back.
	[Fact]
	public void TheAlternateIsSwitchedToInBattle()
	{
		GarageBayTests.SeedTwoRobots(_folder, _name);
		Store("altMachines", "[1,-1,-1]");
		string output = SignIn(new Dictionary<string, string> { { "RC15_LOBBY_MODE", "TDM" }, { "RC15_BATTLE_SECONDS", "20" } }, "-frames", "1200", "-key", "SwitchWorld@250", "-click", "BattleOnlineButton@260",
			"-key", "OpenRobotSwitcher@700", "-click", "Second@720", "-print", "RobotSelector(Clone)@725", "-click", "confirmationButton@730", "-print", "RobotName@780", "-key", "Escape@1100");
		Assert.Contains("label confirmationButtonText: SWITCH TO:\nlabel garageBayText: 01\nlabel selfButton: Robot\nlabel garageBayText: 02\nlabel selfButton: Second", output);
		Assert.Contains("SelfDestructClientCommand:PerformVisualDestruction", output);
		Assert.Contains("label RobotName: Second", output);

		string replay = Directory.GetFiles(Path.Combine(SceneStartTests.GameFolder, "Replays"), "*_" + _name + "_*.rc15replay").Single();
		try
		{
			string playback = SignIn(new Dictionary<string, string>(), "-frames", "1300", "-key", "Escape@1100", replay);
			Assert.Contains("[ReplayPlayer] OnPlaybackEnded", playback);
			Assert.DoesNotContain("Error occured while receiving event", playback);
		}
		finally
		{
			File.Delete(replay);
		}
	}

	// Picking the robot already in use (the first button's selfButton: "Robot" names the robot's object) and confirming cancels the switch: nothing
	// goes to the server and the robot is not destroyed.
	[Fact]
	public void ConfirmingTheCurrentRobotDoesNotSwitch()
	{
		GarageBayTests.SeedTwoRobots(_folder, _name);
		Store("altMachines", "[1,-1,-1]");
		string output = SignIn(new Dictionary<string, string> { { "RC15_LOBBY_MODE", "TDM" }, { "RC15_BATTLE_SECONDS", "20" } }, "-frames", "800", "-key", "SwitchWorld@250", "-click", "BattleOnlineButton@260",
			"-key", "OpenRobotSwitcher@700", "-click", "selfButton@720", "-click", "confirmationButton@730");
		Assert.Contains("Switch request canceled", output);
		Assert.DoesNotContain("SelfDestructClientCommand:PerformVisualDestruction", output);
		foreach (string replay in Directory.GetFiles(Path.Combine(SceneStartTests.GameFolder, "Replays"), "*_" + _name + "_*.rc15replay"))
			File.Delete(replay);
	}
}
