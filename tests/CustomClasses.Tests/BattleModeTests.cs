using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// The battle dialogue's mode buttons and the last battle's score step, from the login scene against the lobby and battle-server stand-ins.
public class BattleModeTests
{
	readonly string _folder = Path.Combine(Path.GetTempPath(), "rc15-modes-" + Guid.NewGuid().ToString("N"));
	// The replay's file name holds the player's name: a name of this test's own.
	readonly string _name = "bm" + Guid.NewGuid().ToString("N").Substring(0, 8);

	string SignIn(Dictionary<string, string> settings, params string[] args)
	{
		return SceneStartTests.Run(_folder, settings, new[] { "login", "-name", _name, "-pw", "secret" }.Concat(args).ToArray());
	}

	string Click(string button)
	{
		return SignIn(new Dictionary<string, string>(), "-frames", "400", "-key", "SwitchWorld@250", "-click", button + "@260");
	}

	string[] Replays()
	{
		return Directory.GetFiles(Path.Combine(SceneStartTests.GameFolder, "Replays"), "*_" + _name + "_*.rc15replay");
	}

	// Each button opens its countdown (the lobby hears of the mode) or stays locked; practice leaves for the planet; the lobby's choice of team deathmatch is fought.
	[Fact]
	public void TheModeButtonsOpenTheirCountdownsOrShowTheirLocks()
	{
		try
		{
			// The mega boss is locked with the stock robot; match mode opens once the lobby's match tier (the stock robot's) has come.
			string output = SignIn(new Dictionary<string, string>(), "-frames", "400", "-key", "SwitchWorld@250", "-click", "MegabossBattleButton@260", "-click", "MatchModeButton@262");
			Assert.DoesNotContain("desired mode: MegaBoss", output);
			Assert.Contains("desired mode: MatchMode", output);
			Assert.Contains("Sending Register Message", output);
			Assert.Contains("desired mode: ClassicMode", Click("ClassicModeButton"));
			Assert.Contains("desired mode: Boss", Click("PlatoonChallengeButton"));

			output = Click("EnterPlanetSinglePlayerButton");
			Assert.Contains("GameState: Simulation. IsMultiplayer: False", output);
			Assert.Contains("level RC_Planet_Mars_01", output);

			output = SignIn(new Dictionary<string, string> { { "RC15_LOBBY_MODE", "TDM" }, { "RC15_BATTLE_SECONDS", "1" } },
				"-frames", "800", "-key", "SwitchWorld@250", "-click", "BattleOnlineButton@260", "-key", "Escape@700");
			Assert.Contains("Opened on game end", output);
			Assert.Contains("_TDM_", Replays().Single());
		}
		finally
		{
			foreach (string replay in Replays())
				File.Delete(replay);
		}
	}

	// Back in the mothership from a battle, the start-up flow posts the last battle's score; the stand-in's plainest answer moves no leaderboard range.
	[Fact]
	public void BackFromABattleTheLastBattlesScoreIsPosted()
	{
		try
		{
			string output = SignIn(new Dictionary<string, string> { { "RC15_BATTLE_SECONDS", "1" } },
				"-frames", "800", "-key", "SwitchWorld@250", "-click", "BattleOnlineButton@260", "-key", "Escape@700");
			string back = output.Substring(output.IndexOf("Opened on game end"));
			Assert.Contains("[LastBattleScoreController] Last battle score 0, range 0 to 0", back);
			Assert.Contains("level RC_Mothership", back);
		}
		finally
		{
			foreach (string replay in Replays())
				File.Delete(replay);
		}
	}
}
