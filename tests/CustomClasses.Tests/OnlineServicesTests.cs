using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

// Sign-in and the online services against the server stand-ins: each run is a player process started at the login scene, with a store of its own.
public class OnlineServicesTests
{
	static string NewPlayerFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "rc15-online-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		return folder;
	}

	// The mothership's setup runs to its end (the drop-ship bundle and the resources are the player's blanks); the robot shop is opened and left.
	[Fact]
	public void SignInRunsTheMothershipStartUpFlowToTheLobby()
	{
		string output = SceneStartTests.Run(NewPlayerFolder(), "login", "-name", "alice", "-pw", "secret", "-frames", "400",
			"-key", "ToggleRobotShop@300", "-key", "ToggleCubeDepot@350");
		Assert.Contains("context EditorContext: MainLevel built, container ContextContainer", output);
		Assert.Contains("[ReplayManager] Command line replay not found", output);
		Assert.Contains("Connecting to lobby", output);
		Assert.DoesNotContain("Crash during MainLevel initialization", output);
		Assert.DoesNotContain("Login Flow Error", output);
		Assert.Contains("escaped exceptions 0", output);
	}

	// The auto-save's own timer saves a nudged robot with no switch to a planet; the next run loads it and nudges it once more.
	[Fact]
	public void TheAutoSaveKeepsANudgedRobotForTheNextRun()
	{
		string folder = NewPlayerFolder();
		SceneStartTests.Run(folder, "login", "-name", "alice", "-pw", "secret", "-frames", "450", "-key", "NudgeUp@300");
		SceneStartTests.Run(folder, "login", "-name", "alice", "-pw", "secret", "-frames", "450", "-key", "NudgeUp@300");

		Assert.Equal(new (byte, byte, byte)[] { (15, 2, 16), (16, 2, 16), (16, 3, 16), (17, 2, 16) }, StoredCells(folder, "alice"));
	}

	// The nudged robot is saved when practice starts (the code saves before every switch to a planet); the store keeps each player's garage apart.
	[Fact]
	public void ARobotChangedInTheGarageIsSavedForItsPlayerAlone()
	{
		string folder = NewPlayerFolder();
		SceneStartTests.Run(folder, "login", "-name", "alice", "-pw", "secret", "-frames", "800",
			"-key", "NudgeRight@600", "-key", "SwitchWorld@650", "-key", "SwitchWorldToBots@700");
		SceneStartTests.Run(folder, "login", "-name", "bob", "-pw", "secret", "-frames", "300");

		// The stock robot's cubes lie one cell further left.
		Assert.Equal(new (byte, byte, byte)[] { (16, 0, 16), (17, 0, 16), (17, 1, 16), (18, 0, 16) }, StoredCells(folder, "alice"));
		Assert.Equal(new (byte, byte, byte)[] { (15, 0, 16), (16, 0, 16), (16, 1, 16), (17, 0, 16) }, StoredCells(folder, "bob"));
	}

	// The stored robot's cells: a cube count, then per cube its type and x, y, z, rotation.
	static (byte, byte, byte)[] StoredCells(string folder, string player)
	{
		using JsonDocument garage = JsonDocument.Parse(File.ReadAllText(Path.Combine(folder, "ServerStore", player, "garage")));
		byte[] robot = garage.RootElement.GetProperty("Slots")[0].GetProperty("Robot").GetBytesFromBase64();
		return Enumerable.Range(0, BitConverter.ToInt32(robot, 0)).Select(i => (robot[8 + 8 * i], robot[9 + 8 * i], robot[10 + 8 * i])).OrderBy(c => c).ToArray();
	}

	// The stored robot's cubes, each its type and x, y, z, in order.
	static (uint, byte, byte, byte)[] SavedCubes(string folder)
	{
		using JsonDocument garage = JsonDocument.Parse(File.ReadAllText(Path.Combine(folder, "ServerStore", "alice", "garage")));
		byte[] robot = garage.RootElement.GetProperty("Slots")[0].GetProperty("Robot").GetBytesFromBase64();
		return Enumerable.Range(0, BitConverter.ToInt32(robot, 0)).Select(i => (BitConverter.ToUInt32(robot, 4 + 8 * i), robot[8 + 8 * i], robot[9 + 8 * i], robot[10 + 8 * i])).OrderBy(c => c).ToArray();
	}

	// The avatar's camera aims at the front of the stock robot's cube at (15, 0, 16): the cube chosen in the selector goes onto that face, the next
	// onto the new cube; the selector's count of that cube falls with each, the CPU gauge rises, and the robot saved by the switch to a planet keeps them for the next run.
	[Fact]
	public void ACubeChosenInTheSelectorIsFiredOntoTheAimedFaceAndSaved()
	{
		string folder = NewPlayerFolder();
		string output = SceneStartTests.Run(folder, "login", "-name", "alice", "-pw", "secret", "-frames", "800", "-print", "cpuPowerLabel@290", "-key", "ToggleCubeSelect@300", "-click", "NoCategory@305",
			"-print", "85083D67@310", "-click", "85083D67/buttonRoot@320", "-key", "Fire 1@400", "-key", "Fire 1@420", "-key", "ToggleCubeSelect@440",
			"-print", "85083D67@450", "-key", "ToggleCubeSelect@460", "-print", "cpuPowerLabel@470", "-key", "SwitchWorld@650", "-key", "SwitchWorldToBots@700");
		Assert.Contains("label numberOwnesLabel: 1 000", output);
		Assert.Contains("label numberOwnesLabel: 998", output);
		Assert.Contains("label cpuPowerLabel: 4/2 000 pFLOPS", output);
		Assert.Contains("label cpuPowerLabel: 6/2 000 pFLOPS", output);
		Assert.Contains("escaped exceptions 0", output);
		Assert.Equal(new[] { (0x85083D67u, (byte)15, (byte)0, (byte)14), (0x85083D67u, (byte)15, (byte)0, (byte)15) }, SavedCubes(folder).Where(c => c.Item1 == 0x85083D67u));
		Assert.Contains("label numberOwnesLabel: 998", SceneStartTests.Run(folder, "login", "-name", "alice", "-pw", "secret", "-frames", "400",
			"-key", "ToggleCubeSelect@300", "-click", "NoCategory@305", "-print", "85083D67@310"));
	}

	// The last cube of a type is placed; the next shot is refused by the launcher's permission (none left), so the robot keeps one of them.
	[Fact]
	public void ACubeWithNoneLeftIsNotPlaced()
	{
		string folder = NewPlayerFolder();
		Directory.CreateDirectory(Path.Combine(folder, "ServerStore", "alice"));
		File.WriteAllText(Path.Combine(folder, "ServerStore", "alice", "inventory"), "{\"2295832800\":1000,\"2231909735\":1,\"1588002817\":1000}");
		string output = SceneStartTests.Run(folder, "login", "-name", "alice", "-pw", "secret", "-frames", "800", "-key", "ToggleCubeSelect@300", "-click", "NoCategory@305",
			"-click", "85083D67/buttonRoot@320", "-key", "Fire 1@400", "-key", "Fire 1@420", "-key", "ToggleCubeSelect@440", "-print", "85083D67@450",
			"-key", "ToggleCubeSelect@460", "-key", "SwitchWorld@650", "-key", "SwitchWorldToBots@700");
		Assert.Contains("label numberOwnesLabel: 0", output);
		Assert.Single(SavedCubes(folder), c => c.Item1 == 0x85083D67u);
	}

	// With mirror mode on, one shot at (15, 0, 15) also places its twin across the grid's centre column 16; undo takes the last cube placed back
	// off. The stock robot's cubes are of the initially selected type.
	[Theory]
	[InlineData("MirrorMode", new byte[] { 15, 15, 16, 17, 17 })]
	[InlineData("UndoAction", new byte[] { 15, 15, 16, 17 })]
	public void MirrorModeAndUndoChangeWhatAShotPlaces(string key, byte[] columns)
	{
		string folder = NewPlayerFolder();
		string[] shots = key == "MirrorMode" ? new[] { "-key", "MirrorMode@380", "-key", "Fire 1@400" } : new[] { "-key", "Fire 1@400", "-key", "Fire 1@420", "-key", "UndoAction@440" };
		SceneStartTests.Run(folder, new[] { "login", "-name", "alice", "-pw", "secret", "-frames", "800", "-key", "SwitchWorld@650", "-key", "SwitchWorldToBots@700" }.Concat(shots).ToArray());
		Assert.Equal(columns, SavedCubes(folder).Where(c => c.Item1 == 0x88D7A0E0u).Select(c => c.Item2).ToArray());
		Assert.DoesNotContain(SavedCubes(folder), c => c.Item4 == 14);
	}

	// In paint mode the shot places nothing: the aimed cube takes the colour of the selected one (the player's cube tags: the same shape in white
	// and red), and the robot is saved so.
	[Fact]
	public void PaintModeRecoloursTheAimedCube()
	{
		string folder = NewPlayerFolder();
		SceneStartTests.Run(folder, "login", "-name", "alice", "-pw", "secret", "-frames", "800", "-key", "ToggleCubeSelect@300", "-click", "NoCategory@305", "-click", "85083D67/buttonRoot@320",
			"-key", "TogglePaintMode@380", "-key", "Fire 1@400", "-key", "SwitchWorld@650", "-key", "SwitchWorldToBots@700");
		Assert.Equal(new[] { (0x85083D67u, (byte)15, (byte)0, (byte)16) }, SavedCubes(folder).Where(c => c.Item1 == 0x85083D67u));
		Assert.Equal(4, SavedCubes(folder).Length);
	}

	// A garage bay costs 50 000 robot points of the new player's 100 000: two are bought, the third and one for galaxy cash (none held)
	// open the code's not-enough-money dialog, whose Close button is only there when it is shown.
	[Fact]
	public void InGameCurrencyPaysWhatTheStoredWalletCoversAndNoMore()
	{
		string folder = NewPlayerFolder();
		const string buyWithRP = "buyNewGarageSlotObject(Clone)/BuyWithRP";
		string output = SceneStartTests.Run(folder, "login", "-name", "alice", "-pw", "secret", "-frames", "420", "-key", "ToggleGarage@150",
			"-click", buyWithRP + "@210", "-click", "ConfirmDialog/Buy@230", "-print", "rpTotalLabel@290", "-click", buyWithRP + "@300", "-click", "ConfirmDialog/Buy@310",
			"-click", buyWithRP + "@340", "-click", "NotEnoughMoneyDialog/Close@350",
			"-click", "buyNewGarageSlotObject(Clone)/BuyWithGC@360", "-click", "NotEnoughMoneyDialog/Close@370", "-print", "rpTotalLabel@400");
		Assert.Contains("label rpTotalLabel: 50 000", output);
		Assert.Contains("label rpTotalLabel: 0", output);
		Assert.Equal("0 0", File.ReadAllText(Path.Combine(folder, "ServerStore", "alice", "wallet")));
	}

	[Fact]
	public void AGalaxyCashPurchaseStaysUnpaid()
	{
		string folder = NewPlayerFolder();
		string output = SceneStartTests.Run(folder, "login", "-name", "alice", "-pw", "secret", "-frames", "24000", "-key", "ToggleGalaxyCashShop@150",
			"-click", "GalaxyCashLabel@200", "-click", "PayPal@210", "-print", "gcTotalLabel@23990");
		Assert.Contains("Payments are not available", output);
		Assert.Contains("Payment process timed out, transacton failed.", output);
		Assert.Contains("label gcTotalLabel: 0", output);
		Assert.False(File.Exists(Path.Combine(folder, "ServerStore", "alice", "wallet")));
	}

	// The depot lists the cubes the server's cube list unlocks (their category is the blank cube bundle's, None); 88D7A0E0 costs 50 robot points
	// or 1 galaxy cash, 5EA70001 500 or 5, a sale pays half the robot points (the stand-in's sell scale).
	static string InTheDepot(string folder, params string[] clicks)
	{
		return SceneStartTests.Run(folder, new[] { "login", "-name", "alice", "-pw", "secret", "-frames", "400", "-key", "ToggleCubeDepot@200", "-click", "NoCategory@210" }
			.Concat(clicks.SelectMany(click => new[] { "-click", click + "@220" })).Concat(new[] { "-print", "DepotCartView@240", "-click", "DepotCartView/Buy@250", "-print", "CubeDepot@390", "-print", "rpTotalLabel@390" }).ToArray());
	}

	[Fact]
	public void CubesBoughtInTheDepotArePaidFromTheStoredWalletAndACartItDoesNotCoverIsNotSent()
	{
		string folder = NewPlayerFolder(), store = Path.Combine(folder, "ServerStore", "alice");
		string output = InTheDepot(folder, "88D7A0E0/BuyWithRP", "5EA70001/BuyWithRP");
		Assert.Contains("label Name: 88D7A0E0", output);
		Assert.Contains("label rpTotalLabel: 99 450", output);
		Assert.Equal("99450 0", File.ReadAllText(Path.Combine(store, "wallet")));
		using (JsonDocument inventory = JsonDocument.Parse(File.ReadAllText(Path.Combine(store, "inventory"))))
		{
			Assert.Equal(1001, inventory.RootElement.GetProperty("2295832800").GetInt32());
			Assert.Equal(1001, inventory.RootElement.GetProperty("1588002817").GetInt32());
		}
		string inventoryBefore = File.ReadAllText(Path.Combine(store, "inventory"));
		output = InTheDepot(folder, Enumerable.Repeat("5EA70001/BuyWithRP", 199).ToArray());
		Assert.Contains("label CartRobotPoints: 99 500", output);
		Assert.Contains("label rpTotalLabel: 99 450", output);
		Assert.DoesNotContain("Unable to process this Cube Depot purchase", output);
		Assert.DoesNotContain("Unable to process this Cube Depot purchase", InTheDepot(folder, "88D7A0E0/BuyWithGC"));
		Assert.Equal("99450 0", File.ReadAllText(Path.Combine(store, "wallet")));
		Assert.Equal(inventoryBefore, File.ReadAllText(Path.Combine(store, "inventory")));
	}

	[Fact]
	public void CubesSoldInTheDepotLeaveTheStoredInventoryForTheirSellPrice()
	{
		string folder = NewPlayerFolder(), store = Path.Combine(folder, "ServerStore", "alice");
		string output = InTheDepot(folder, "88D7A0E0/Sell", "88D7A0E0/Sell");
		Assert.Contains("label CartSell: 50", output);
		Assert.Contains("label rpTotalLabel: 100 050", output);
		Assert.Equal("100050 0", File.ReadAllText(Path.Combine(store, "wallet")));
		using JsonDocument inventory = JsonDocument.Parse(File.ReadAllText(Path.Combine(store, "inventory")));
		Assert.Equal(998, inventory.RootElement.GetProperty("2295832800").GetInt32());
	}

	// The stock robot holds two white cubes (88D7A0E0) and a red one (85083D67): with that red one alone in the inventory, a red bucket fill (the
	// button held for its charge-up) lacks two, and the missing-cubes screen's depot button opens the depot with them in the cart.
	[Fact]
	public void ABucketFillWithMissingCubesOpensTheDepotWithThemInTheCart()
	{
		string folder = NewPlayerFolder();
		Directory.CreateDirectory(Path.Combine(folder, "ServerStore", "alice"));
		File.WriteAllText(Path.Combine(folder, "ServerStore", "alice", "inventory"), "{\"2295832800\":1000,\"2231909735\":1,\"1588002817\":1000}");
		string output = SceneStartTests.Run(folder, "login", "-name", "alice", "-pw", "secret", "-frames", "520", "-key", "ToggleCubeSelect@300", "-click", "NoCategory@305",
			"-click", "85083D67/buttonRoot@320", "-key", "TogglePaintMode@380", "-hold", "PaintBucket", "70@400", "-click", "DepotButton@490", "-print", "DepotCartView@500");
		Assert.Contains("label CartRobotPoints: 100", output);
	}

	// The stand-in's tree: 85083D67 costs 10 of a new player's 100 tier-1 tech points, E9B04FD9 1000; both lie beside the start.
	[Fact]
	public void ATechTreeNodeIsUnlockedWithTechPointsAndOneTheyDoNotCoverIsRefused()
	{
		string folder = NewPlayerFolder(), store = Path.Combine(folder, "ServerStore", "alice");
		SceneStartTests.Run(folder, "login", "-name", "alice", "-pw", "secret", "-frames", "400", "-key", "ToggleTechTree@200",
			"-click", "85083D67/UnlockableTemplate(Clone)@230", "-click", "UnlockWithTierTp@250",
			"-click", "E9B04FD9/UnlockableTemplate(Clone)@260", "-print", "UnlockTechTreeNodeDialog/InsufficientTokens@270", "-click", "UnlockTechTreeNodeDialog/Cancel@280");
		Assert.Equal("{\"0\":0,\"1\":90}", File.ReadAllText(Path.Combine(store, "techpoints")));
		Assert.Equal("2231909735", File.ReadAllText(Path.Combine(store, "unlockedcubes")));
		string output = SceneStartTests.Run(folder, "login", "-name", "alice", "-pw", "secret", "-frames", "400", "-key", "ToggleTechTree@200",
			"-print", "85083D67/PurchasedTemplate(Clone)@300", "-print", "E9B04FD9/UnlockableTemplate(Clone)@300");
		Assert.Contains("label Name: 85083D67", output);
		Assert.Contains("label Cost: 1 000", output);
	}

	// The stand-in's shop: Starter is free, Runner costs 500 galaxy cash (a new player has none). The purchase is stored; leaving the shop
	// afterwards still fails where the mothership has no main camera (MothershipPropActivator), which the code logs.
	[Fact]
	public void ARobotBoughtInTheShopGoesToANewGarageSlotAndOneTheWalletDoesNotCoverIsRefused()
	{
		string folder = NewPlayerFolder(), store = Path.Combine(folder, "ServerStore", "alice");
		string output = SceneStartTests.Run(folder, "login", "-name", "alice", "-pw", "secret", "-frames", "400", "-key", "ToggleRobotShop@200",
			"-print", "RobotShopView@220", "-click", "Runner@230", "-click", "BuyRobot@240", "-click", "RobotShopView/NotEnoughMoneyDialog/Close@250",
			"-click", "Starter@260", "-click", "BuyRobot@270", "-key", "Return@280");
		Assert.Contains("label Name: Runner", output);
		Assert.Contains("The robot in your garage will be replaced", output);
		Assert.DoesNotContain("Error while buying the robot", output);
		using JsonDocument garage = JsonDocument.Parse(File.ReadAllText(Path.Combine(store, "garage")));
		Assert.Equal(new[] { "Robot", "Starter" }, garage.RootElement.GetProperty("Slots").EnumerateArray().Select(slot => slot.GetProperty("Name").GetString()));
		Assert.Equal("100000 0", File.ReadAllText(Path.Combine(store, "wallet")));
	}

	[Fact]
	public void APremiumPackPurchaseStaysUnpaid()
	{
		string folder = NewPlayerFolder();
		string output = SceneStartTests.Run(folder, "login", "-name", "alice", "-pw", "secret", "-frames", "400", "-key", "TogglePremium@200",
			"-click", "30 days of premium 1000@240", "-print", "gcTotalLabel@300");
		Assert.Contains("Unable to buy a new premium pack", output);
		Assert.Contains("label gcTotalLabel: 0", output);
		Assert.False(File.Exists(Path.Combine(folder, "ServerStore", "alice", "wallet")));
	}

	[Fact]
	public void AnEmptyPasswordStaysOnTheLoginScreen()
	{
		string output = SceneStartTests.Run(NewPlayerFolder(), "login", "-type", "username", "alice", "-type", "password", "", "-click", "LoginButton", "-frames", "40");
		Assert.Contains("Please type a valid password", output);
		Assert.DoesNotContain("Login Successful", output);
	}

	[Fact]
	public void TypedSerialKeysAndPromoCodesAreRefused()
	{
		string output = SceneStartTests.Run(NewPlayerFolder(), "login", "-name", "alice", "-pw", "secret", "-frames", "400",
			"-type", "codeInput", "ABCD-1234-EFGH-5678@300", "-type", "codeInput", "SUMMER@350");
		Assert.Contains("Error applying serial key", output);
		Assert.Contains("Error applying promo code", output);
	}
}
