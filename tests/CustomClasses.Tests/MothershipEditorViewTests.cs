using System;
using System.IO;
using System.Linq;
using Xunit;

// The mothership's views that its presenters fill, each seen from the login scene with the player's input.
public class MothershipEditorViewTests
{
	static string SignIn(params string[] input)
	{
		string folder = Path.Combine(Path.GetTempPath(), "rc15-editor-views-" + Guid.NewGuid().ToString("N"));
		return SceneStartTests.Run(folder, new[] { "login", "-name", "alice", "-pw", "secret", "-frames", "520" }.Concat(input).ToArray());
	}

	// A friend and a platoon invite show their notices in the invitee's next run, hidden while a screen is open (HUDCursorModeHider: the robot
	// shop); a platoon (loaded by its panel) joins its lobby (the social stand-in's) and is queued: the banner waits for bob, who isn't signed in,
	// until alice leaves the queue.
	[Fact]
	public void InvitesShowTheirNoticesWhileNoScreenIsOpenAndAPlatoonIsQueuedInItsLobby()
	{
		string folder = Path.Combine(Path.GetTempPath(), "rc15-editor-views-" + Guid.NewGuid().ToString("N"));
		SceneStartTests.Run(folder, "login", "-name", "bob", "-pw", "secret", "-frames", "200");
		SceneStartTests.Run(folder, "login", "-name", "alice", "-pw", "secret", "-frames", "200", "-click", "SocialButton@150", "-type", "_friendSearchEdit", "bob@151",
			"-click", "InviteFriend@152", "-click", "platoonButton@160", "-type", "_platoonOwnerSearchEdit", "bob@161", "-click", "InviteToPlatoon@162");
		string bob = SceneStartTests.Run(folder, "login", "-name", "bob", "-pw", "secret", "-frames", "200", "-print", "MothershipEventStreamDisplay@140",
			"-key", "ToggleRobotShop@142", "-print", "EditorContext@143", "-key", "ToggleRobotShop@144", "-click", "SocialButton@150", "-click", "platoonButton@151",
			"-click", "AcceptPlatoonInvite@161");
		Assert.Contains("label label: [418bd9]alice[-] has sent you a friend invite", bob);
		Assert.Single(bob.Split('\n'), line => line.StartsWith("label label: [ffffff]alice has invited you to a platoon"));

		string alice = SceneStartTests.Run(folder, "login", "-name", "alice", "-pw", "secret", "-frames", "300", "-click", "SocialButton@230", "-click", "platoonButton@231",
			"-key", "SwitchWorld@250", "-click", "BattleOnlineButton@260", "-print", "PlatoonReadyForBattleView@280", "-key", "Quit@285", "-print", "PlatoonReadyForBattleView@290");
		Assert.Contains("Received Registered Message", alice);
		Assert.DoesNotContain("Fail to join Lobby", alice);
		Assert.Single(alice.Split('\n'), line => line == "label textLabel: Waiting for your platoon");
		Assert.Contains("Received Deregistered Message", alice);
	}

	// The CustomUI bundle's editor widgets (a -print of a hidden object fails the run): the robot's stats, its centre of mass, the online count
	// (the stand-in's one web service room); the bucket fill's countdown while it charges; the mirror line with mirror mode on.
	[Fact]
	public void TheEditorWidgetsShowTheRobotTheOnlineCountTheBucketFillAndTheMirrorLine()
	{
		string output = SignIn("-key", "ToggleCubeSelect@300", "-click", "NoCategory@305", "-click", "85083D67/buttonRoot@320", "-key", "TogglePaintMode@380",
			"-hold", "PaintBucket", "70@400", "-print", "Editor_PaintModeDisplay(Clone)@430", "-key", "MirrorMode@450", "-print", "MirrorLineDisplay@460",
			"-print", "Editor_ComWidget(Clone)@500", "-print", "Editor_MachineStatsWidget(Clone)@500", "-print", "Editor_PlayerCountWidget(Clone)@500");
		Assert.Contains("label _modeLabel: <color=#00a2ff>PAINT MODE</color>", output);
		Assert.Contains("label Label: Filling in: <b>", output);
		Assert.Contains("label label: Cubes: 4", output);
		Assert.Contains("Mass: 40.000 kg", output);
		Assert.Contains("label playerCountLabel: Players Online:  <color=#e8bd10>1</color>", output);
		Assert.Contains("escaped exceptions 0", output);
	}

	// Paint mode names the keys of the game's own actions (their defaults, added to the input data at login), a binding saved to the input
	// remapping file in place of its default: the bucket fill's (the build category's keyboard map's third entry) on Space.
	[Fact]
	public void PaintModeNamesTheDefaultAndTheSavedKeys()
	{
		string folder = Path.Combine(Path.GetTempPath(), "rc15-keys-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, "InputRemapping.txt"), "0 4 2 -1 2\n");
		string output = SceneStartTests.Run(folder, "login", "-name", "alice", "-pw", "secret", "-frames", "420", "-key", "TogglePaintMode@380",
			"-print", "Editor_PaintModeDisplay(Clone)@400");
		Assert.Contains("Hold <color=#00a2ff>Space</color> to bucket fill.", output);
		Assert.Contains("Press <color=#ffc300>Back Quote (tilde)</color> to switch", output);
		Assert.Contains("escaped exceptions 0", output);
	}
}
