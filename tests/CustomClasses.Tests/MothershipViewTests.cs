using System;
using System.IO;
using System.Linq;
using Xunit;

// The mothership's views that its presenters fill, each seen through the player's -print after a sign-in.
public class MothershipViewTests
{
	static string NewPlayerFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "rc15-views-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(folder, "ServerStore", "alice"));
		return folder;
	}

	static string SignIn(string folder, params string[] input)
	{
		return SceneStartTests.Run(folder, new[] { "login", "-name", "alice", "-pw", "secret", "-frames", "400" }.Concat(input).ToArray());
	}

	// A robot of 1001 one-CPU cubes (a pilot seat and a block of 1000) is of tier 5, where the league table opens (the code locks it below).
	static readonly Lazy<string> tierFiveRobot = new Lazy<string>(() =>
	{
		string folder = NewPlayerFolder();
		MultiplayerBattleTests.StoreBlockRobot(Path.Combine(folder, "ServerStore", "alice"), 1001);
		return SignIn(folder, "-print", "LeaderboardView@290", "-print", "FriendsLeaderboardView@290", "-key", "PageRight@300", "-print", "FriendsLeaderboardView@350",
			"-print", "playerLevelValueLabel@390", "-print", "playerLevelProgressBar@390", "-print", "currentRRSlider@390", "-print", "HUDRobotTierGauge@390",
			"-print", "accountType@390", "-print", "accountTime@390");
	});

	// The league table and the friends' leaderboard (the player alone, no friends) for the robot's tier, then the next tier after a page key.
	[Fact]
	public void TheLeaderboardsShowTheRobotsTierAndTheNextAfterAPageKey()
	{
		string output = tierFiveRobot.Value;
		int tier = output.IndexOf("label Tier: 5"), next = output.IndexOf("label Tier: 6");
		Assert.True(tier > 0 && next > tier, output);
		Assert.Equal(3, output.Split("label Label Rank: 1\nlabel Label name: alice\nlabel Label Ave Score: 0").Length - 1);
	}

	// A new player's level (0, no progress), the robot's ranking in its tier's band of the gauge, every tier on the gauge, and no premium.
	[Fact]
	public void TheHudShowsTheLevelRankingTierAndNoPremium()
	{
		string output = tierFiveRobot.Value;
		Assert.Contains("label playerLevelValueLabel: 0", output);
		Assert.Contains("slider playerLevelProgressBar: 0", output);
		Assert.Contains("slider currentRRSlider: 0.091", output);
		Assert.Contains("label Tier(Clone): 11", output);
		Assert.Contains("label accountType: Standard:\nlabel accountTime: 0d", output);
	}

	// Painting with a cube that has no chassis tag (68988A63) fails, and the hint widget shows the code's hint for it.
	[Fact]
	public void AFailedPaintShowsItsHint()
	{
		string output = SignIn(NewPlayerFolder(), "-key", "ToggleCubeSelect@300", "-click", "NoCategory@305", "-click", "68988A63/buttonRoot@320",
			"-key", "TogglePaintMode@380", "-key", "Fire 1@400", "-print", "HintSystemWidget@390", "-print", "HintSystemWidget@420");
		Assert.Equal(1, output.Split("label HintLabel: Could not Paint, held or picked cube is not paintable.").Length - 1);
	}

	// The exchange, opened from the tech tree, shows the tiers' balances (100 tier-1 points); a tier point costs 10 galaxy cash: a new player has
	// none and gets the insufficient-funds dialog (its Close only there when shown); with 100 in the stored wallet the exchange is paid and stored.
	[Fact]
	public void TechPointsAreExchangedForGalaxyCashFromTheStoredWallet()
	{
		string folder = NewPlayerFolder(), store = Path.Combine(folder, "ServerStore", "alice");
		string[] exchange = { "-key", "ToggleTechTree@200", "-click", "TechPointsExchange@210", "-print", "TechPointsTradeView@220", "-click", "Tier1/Exchange@230",
			"-click", "TechPointsTradeView/Confirm@240" };
		string output = SignIn(folder, exchange.Concat(new[] { "-click", "InsufficientFundsDialog/Close@250" }).ToArray());
		Assert.Contains("label TechPoints: 100\nlabel TechPoints: 0", output);
		Assert.False(File.Exists(Path.Combine(store, "techpoints")));

		File.WriteAllText(Path.Combine(store, "wallet"), "100000 100");
		SignIn(folder, exchange);
		Assert.Equal("100000 90", File.ReadAllText(Path.Combine(store, "wallet")));
		Assert.Equal("{\"0\":1,\"1\":99}", File.ReadAllText(Path.Combine(store, "techpoints")));
	}
}
