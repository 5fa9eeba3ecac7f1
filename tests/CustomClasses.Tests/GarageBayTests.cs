using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

// The garage's bays from the login scene: a player whose store holds two robots picks one, renames it, sells it.
public class GarageBayTests
{
	// The stand-in's stock robot (three cubes and a pilot seat, 4 CPU) in bay 01; in bay 02 the same without its first cube (3 CPU).
	static readonly byte[] Stock = Convert.FromBase64String("BAAAAOCg14gPABAA4KDXiBAAEADgoNeIEQAQAAEAp14QARAA");
	static readonly byte[] Second = BitConverter.GetBytes(3).Concat(Stock.Skip(12)).ToArray();

	readonly string _folder = Path.Combine(Path.GetTempPath(), "rc15-bays-" + Guid.NewGuid().ToString("N"));

	string SignIn(params string[] args)
	{
		return SceneStartTests.Run(_folder, new[] { "login", "-name", "bob", "-pw", "secret" }.Concat(args).ToArray());
	}

	// The server stand-in's stored garage of a player: the two robots above, bay 01 current.
	internal static void SeedTwoRobots(string folder, string player)
	{
		Directory.CreateDirectory(Path.Combine(folder, "ServerStore", player));
		File.WriteAllText(Path.Combine(folder, "ServerStore", player, "garage"), "{\"Current\":0,\"Slots\":[{\"Name\":\"Robot\",\"Robot\":\""
			+ Convert.ToBase64String(Stock) + "\",\"Compressed\":false},{\"Name\":\"Second\",\"Robot\":\"" + Convert.ToBase64String(Second) + "\",\"Compressed\":false}]}");
	}

	JsonElement StoredGarage()
	{
		return JsonDocument.Parse(File.ReadAllText(Path.Combine(_folder, "ServerStore", "bob", "garage"))).RootElement;
	}

	// A bay per robot (bay 01's icon, written by the auto-save's snapshot of its robot, hides its title); a click on the other bay's robot builds it
	// in the mothership and makes it current, the select button closes the garage (the garage key opens it again), and the next run starts with it.
	[Fact]
	public void APickedBayIsTheRobotOfTheMothershipAndOfTheNextRun()
	{
		SeedTwoRobots(_folder, "bob");
		string output = SignIn("-frames", "400", "-print", "cpuPowerLabel@240", "-key", "ToggleGarage@250", "-print", "GarageView@260", "-click", "Second@270",
			"-print", "cpuPowerLabel@320", "-click", "GarageView/Select@330", "-key", "ToggleGarage@350", "-print", "GarageView@360");
		Assert.Contains("label Name: Robot\nlabel Tier: Tier 0\nlabel Number: 01\nlabel Name: Second\nlabel Tier: Tier 0\nlabel Number: 02\nlabel Label_BayTitle: 02", output);
		Assert.Contains("label cpuPowerLabel: 4/2 000", output);
		Assert.Contains("label cpuPowerLabel: 3/2 000", output);
		Assert.Equal(1u, StoredGarage().GetProperty("Current").GetUInt32());

		Assert.Contains("label cpuPowerLabel: 3/2 000", SignIn("-frames", "300", "-print", "cpuPowerLabel@280"));
	}

	// The garage's name box renames the current robot once, with the name cleaned of markup as the view cleans it.
	[Fact]
	public void ARenameIsStoredCleaned()
	{
		SignIn("-frames", "350", "-key", "ToggleGarage@250", "-type", "robotNameInput", "A[b]MOD@300");
		Assert.Equal("Ab ", StoredGarage().GetProperty("Slots")[0].GetProperty("Name").GetString());
	}

	// The sell dialog shows what the robot's cubes sell for at the depot's sell scale (50 and 500 robot points, halved, rounded up); confirm empties
	// bay 02 and raises the wallet by its earning, cancel keeps bay 01's robot; the sell button follows the bay picked, disabled on the emptied one.
	[Fact]
	public void ASoldRobotEmptiesItsBayAndPaysItsCubes()
	{
		SeedTwoRobots(_folder, "bob");
		string output = SignIn("-frames", "500", "-key", "ToggleGarage@250", "-click", "Second@260", "-click", "SellRobot@310", "-print", "SellRobotDialog@315",
			"-click", "SellRobotDialog/Confirm@320", "-click", "Robot@360", "-click", "SellRobot@410", "-print", "SellRobotDialog@415", "-click", "SellRobotDialog/Cancel@420",
			"-click", "Second@430", "-click", "SellRobot@480");
		Assert.Contains("label Earning: 300", output);
		Assert.Contains("label Earning: 325", output);
		Assert.Contains("-click SellRobot: a disabled button takes no click", output);
		JsonElement slots = StoredGarage().GetProperty("Slots");
		Assert.Equal(4, BitConverter.ToInt32(slots[0].GetProperty("Robot").GetBytesFromBase64(), 0));
		Assert.Equal(new byte[4], slots[1].GetProperty("Robot").GetBytesFromBase64());
		Assert.Equal("100300 0", File.ReadAllText(Path.Combine(_folder, "ServerStore", "bob", "wallet")));
	}
}
