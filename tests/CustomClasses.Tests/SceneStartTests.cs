using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

// The players run one at a time: each start rewrites the game's Config.xml beside the data folder that they share, as one game an install does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each scene starts in its own player process (stubs/UnityPlayer), since the engine's state is per process.
public class SceneStartTests
{
	// The player, and the game's folder around its data folder, where replays and screenshots are written.
	internal static readonly string Player = typeof(SceneStartTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "UnityPlayer").Value;
	internal static readonly string GameFolder = Path.Combine(Path.GetDirectoryName(Player), "..", "..");

	static string Start(params string[] args)
	{
		return Run(Path.Combine(Path.GetTempPath(), "rc15-scene-tests"), args.Concat(new[] { "-frames", "10" }).ToArray());
	}

	// The player keeps its files, the server stand-in's store among them, in the given persistent-data folder.
	internal static string Run(string persistentData, params string[] args)
	{
		return Run(persistentData, new Dictionary<string, string>(), args);
	}

	// The same, with settings of the stand-ins for this run alone (e.g. the lobby's mode).
	internal static string Run(string persistentData, Dictionary<string, string> settings, params string[] args)
	{
		var info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
		info.ArgumentList.Add(Player);
		foreach (string arg in args)
			info.ArgumentList.Add(arg);
		info.Environment["UNITY_PERSISTENT_DATA_PATH"] = persistentData;
		foreach (KeyValuePair<string, string> setting in settings)
			info.Environment[setting.Key] = setting.Value;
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

	// A planet is entered from the mothership after a sign-in, which brings the overclocker level cache up to date.
	static string FromTheLogin(params string[] args)
	{
		string folder = Path.Combine(Path.GetTempPath(), "rc15-scene-" + Guid.NewGuid().ToString("N"));
		return Run(folder, new[] { "login", "-name", "alice", "-pw", "secret", "-frames", "500" }.Concat(args).ToArray());
	}

	[Fact]
	public void PracticeBattleBuildsMainSimulationAndSpawnsTheAI()
	{
		string output = FromTheLogin("-autosp");
		Assert.Contains("level RC_Planet_Mars_01", output);
		Assert.Contains("context SimulationContext: MainSimulation built, container ContextContainer", output);
		Assert.Contains("Spawning AI Bot 1", output);
		Assert.Contains("escaped exceptions 0", output);
	}

	[Fact]
	public void SandboxSpawnsThePlayersOwnRobot()
	{
		string output = FromTheLogin("-click", "EnterPlanetSandboxButton@300");
		Assert.Contains("context SimulationContext: MainSimulation built, container ContextContainer", output);
		Assert.Contains("Registering own machine 0", output);
		Assert.Contains("escaped exceptions 0", output);
	}

	[Fact]
	public void CustomMapSceneBuildsMainSimulation()
	{
		string output = FromTheLogin("-autosp", "-spmap", "MyMap");
		Assert.Contains("level MyMap", output);
		Assert.Contains("context SimulationContext: MainSimulation built, container ContextContainer", output);
	}

	[Fact]
	public void DamageSimulatorSceneBuildsMainDamageSimulator()
	{
		string output = FromTheLogin("-autosp", "-spmap", "DamageSimulator");
		Assert.Contains("context DamageSimulatorContext: MainDamageSimulator built, container ContextContainer", output);
	}

	// The engine stand-in's capture is a blank image, written under Screenshots/ beside the data folder.
	[Fact]
	public void TheScreenshotKeyWritesAnImageBesideTheDataFolder()
	{
		string output = FromTheLogin("-key", "TakeScreenshot@300");
		string name = Regex.Match(output, @"capturing (\S+)").Groups[1].Value;
		string file = Path.Combine(GameFolder, "Screenshots", name);
		byte[] png = File.ReadAllBytes(file);
		File.Delete(file);
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4).ToArray());
	}

	[Fact]
	public void TheMothershipReadsTheReplayArgumentAndRefusesAFileWithoutTheHeader()
	{
		string replay = Path.Combine(Path.GetTempPath(), "rc15-scene-test.rc15replay");
		File.WriteAllBytes(replay, new byte[] { 1, 2, 3 });
		string output = FromTheLogin(replay);
		Assert.Contains("Found command line replay: " + replay, output);
		Assert.Contains("The file is not a valid replay file or is corrupted", output);
	}
}
