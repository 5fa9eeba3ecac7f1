using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

// Each scene starts in its own player process (stubs/UnityPlayer), since the engine's state is per process.
public class SceneStartTests
{
	const string Reason = "MainSimulation's construction reads the overclocker level cache, which the mothership's switch to a planet downloads from the web service for a signed-in player";

	static string Start(params string[] args)
	{
		return Run(Path.Combine(Path.GetTempPath(), "rc15-scene-tests"), args.Concat(new[] { "-frames", "10" }).ToArray());
	}

	// The player keeps its files, the server stand-in's store among them, in the given persistent-data folder.
	internal static string Run(string persistentData, params string[] args)
	{
		string player = typeof(SceneStartTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "UnityPlayer").Value;
		var info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
		info.ArgumentList.Add(player);
		foreach (string arg in args)
			info.ArgumentList.Add(arg);
		info.Environment["UNITY_PERSISTENT_DATA_PATH"] = persistentData;
		using (Process process = Process.Start(info))
		{
			var errors = process.StandardError.ReadToEndAsync();
			string output = process.StandardOutput.ReadToEnd();
			Assert.True(process.WaitForExit(120000), "the player did not finish");
			Assert.True(process.ExitCode == 0, "exit " + process.ExitCode + "\n" + output + errors.Result);
			return output;
		}
	}

	[Fact]
	public void LoginSceneBuildsItsScreen()
	{
		string output = Start("login");
		Assert.Contains("root Login.Login", output);
		Assert.Contains("SplashScreenHandler", output);
	}

	[Fact]
	public void MothershipSceneBuildsMainLevel()
	{
		Assert.Contains("context EditorContext: MainLevel built, container ContextContainer", Start("mothership"));
	}

	[Fact(Skip = Reason)]
	public void BattleSceneBuildsMainSimulation()
	{
		Assert.Contains("context SimulationContext: MainSimulation built, container ContextContainer", Start("battle"));
	}

	[Fact(Skip = Reason)]
	public void CustomMapSceneBuildsMainSimulation()
	{
		string output = Start("custommap");
		Assert.Contains("root CustomMapStarter", output);
		Assert.Contains("context SimulationContext: MainSimulation built, container ContextContainer", output);
	}

	[Fact(Skip = Reason)]
	public void DamageSimulatorSceneBuildsMainDamageSimulator()
	{
		string output = Start("damagesimulator");
		Assert.Contains("root DamageSimulatorRoot", output);
		Assert.Contains("context DamageSimulatorContext: MainDamageSimulator built, container ContextContainer", output);
	}

	[Fact(Skip = "the mothership reads the replay argument once the garage is ready, which waits for a signed-in web-service client")]
	public void ReplayArgumentIsReadByTheMothership()
	{
		string replay = Path.Combine(Path.GetTempPath(), "rc15-scene-test.rc15replay");
		File.WriteAllBytes(replay, new byte[] { 1, 2, 3 });
		string output = Start(replay);
		Assert.Contains("context EditorContext: MainLevel built, container ContextContainer", output);
		Assert.Contains("Found command line replay: " + replay, output);
	}
}
