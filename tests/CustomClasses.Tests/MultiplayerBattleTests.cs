using System;
using System.IO;
using System.Linq;
using Xunit;

// Against the lobby and battle-server stand-ins: a battle entered from the mothership, recorded, and played back.
public class MultiplayerBattleTests
{
	readonly string _folder = Path.Combine(Path.GetTempPath(), "rc15-mp-" + Guid.NewGuid().ToString("N"));
	// The replay's file name holds the player's name: a name of this test's own.
	readonly string _name = "mp" + Guid.NewGuid().ToString("N").Substring(0, 8);

	string SignIn(params string[] args)
	{
		return SceneStartTests.Run(_folder, new[] { "login", "-name", _name, "-pw", "secret" }.Concat(args).ToArray());
	}

	[Fact]
	public void ABattleFromTheLobbyIsRecordedAndPlayedBack()
	{
		Environment.SetEnvironmentVariable("RC15_BATTLE_SECONDS", "10");
		string battle = SignIn("-frames", "1500", "-key", "SwitchWorld@250", "-click", "BattleOnlineButton@260", "-key", "Escape@1200");
		Assert.Contains("Received Registered Message", battle);
		Assert.Contains("GameState: Simulation. IsMultiplayer: True", battle);
		Assert.Contains("[NetworkManagerRiptide] Connected to game server", battle);
		Assert.Contains("Registering own machine 0", battle);
		Assert.Contains("Robot switcher not active", battle);
		Assert.Contains("Opened on game end", battle);
		Assert.Contains("level RC_Mothership", battle);
		Assert.DoesNotContain("Error initializing", battle);

		string replays = Path.Combine(SceneStartTests.GameFolder, "Replays");
		string replay = Directory.GetFiles(replays, "*_" + _name + "_*.rc15replay").Single();
		try
		{
			// The left mouse button switches the replay's camera mode (until the recorded battle's end).
			string playback = SignIn("-frames", "1300", "-key", "Mouse0@300", "-key", "Escape@1100", replay);
			Assert.Contains("Starting replay playback", playback);
			Assert.Contains("Camera mode: Free", playback);
			Assert.Contains("[ReplayPlayer] OnPlaybackEnded", playback);
			Assert.Contains("level RC_Mothership", playback);

			playback = SignIn("-frames", "1500", "-type", "editText", "/play " + Path.GetFileNameWithoutExtension(replay) + "@300", "-key", "Escape@1300");
			Assert.Contains("Try playing replay from command: ", playback);
			Assert.Contains("[ReplayPlayer] OnPlaybackEnded", playback);
		}
		finally
		{
			File.Delete(replay);
		}
	}

	// A robot with no pilot seat (an empty slot) is stopped by the mothership's battle check before the lobby hears of it.
	[Fact]
	public void AnEmptyRobotNeverReachesTheLobby()
	{
		Directory.CreateDirectory(Path.Combine(_folder, "ServerStore", _name));
		File.WriteAllText(Path.Combine(_folder, "ServerStore", _name, "garage"), "{\"Current\":0,\"Slots\":[{\"Name\":\"Empty\",\"Robot\":\"AAAAAA==\",\"Compressed\":false}]}");
		string output = SignIn("-frames", "600", "-key", "SwitchWorld@250", "-click", "BattleOnlineButton@260");
		Assert.DoesNotContain("Sending Register Message", output);
		Assert.Contains("level RC_Mothership", output);
	}

	// The boss battle's lobby is picked by the boss-battle tier, which the search waits for.
	[Fact]
	public void ABossBattleIsEnteredEndedAndLeft()
	{
		Environment.SetEnvironmentVariable("RC15_BATTLE_SECONDS", "10");
		try
		{
			string output = SignIn("-frames", "1500", "-key", "SwitchWorld@250", "-key", "SwitchWorldToChallenge@260", "-key", "Escape@1200");
			Assert.Contains("desired mode: Boss", output);
			Assert.Contains("Registering own machine 0", output);
			Assert.Contains("Opened on game end", output);
			Assert.Contains("level RC_Mothership", output);
		}
		finally
		{
			DeleteReplays();
		}
	}

	// The mega-boss is open to a robot of the megabot data's tier (11: over 2500 CPU here) only.
	[Fact]
	public void TheMegaBossIsRefusedWithTheStockRobotAndEnteredWithAMegabot()
	{
		string[] megaBoss = { "-frames", "800", "-key", "SwitchWorld@250", "-key", "SwitchWorldToMegaBoss@260" };
		string output = SignIn(megaBoss);
		Assert.DoesNotContain("desired mode: MegaBoss", output);
		Assert.DoesNotContain("Sending Register Message", output);

		StoreBlockRobot(Path.Combine(_folder, "ServerStore", _name), 2501);
		try
		{
			output = SignIn(megaBoss);
			Assert.Contains("desired mode: MegaBoss", output);
			Assert.Contains("Registering own machine 0", output);
		}
		finally
		{
			DeleteReplays();
		}
	}

	// A robot stored for a user: a pilot seat and cubes of one CPU each, in a block, and the cubes to own them.
	internal static void StoreBlockRobot(string store, int cubes)
	{
		var robot = new MemoryStream();
		var writer = new BinaryWriter(robot);
		writer.Write(cubes);
		for (int i = 0; i < cubes; i++)
		{
			writer.Write(i == 0 ? 1588002817u : 2295832800u);
			writer.Write(new byte[] { (byte)(9 + i % 14), (byte)(i / 196), (byte)(9 + i / 14 % 14), 0 });
		}
		File.WriteAllText(Path.Combine(store, "garage"), "{\"Current\":0,\"Slots\":[{\"Name\":\"Block\",\"Robot\":\"" + Convert.ToBase64String(robot.ToArray()) + "\",\"Compressed\":false}]}");
		File.WriteAllText(Path.Combine(store, "inventory"), "{\"2295832800\":" + (cubes - 1) + ",\"1588002817\":1}");
	}

	void DeleteReplays()
	{
		foreach (string replay in Directory.GetFiles(Path.Combine(SceneStartTests.GameFolder, "Replays"), "*_" + _name + "_*.rc15replay"))
			File.Delete(replay);
	}
}
