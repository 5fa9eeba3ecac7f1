using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The parts that the roots bind only to do their work when the framework starts: the container creates them at the start.
public class FrameworkStartTests
{
	readonly string _folder = Path.Combine(Path.GetTempPath(), "rc15-start-" + Guid.NewGuid().ToString("N"));

	string SignIn(params string[] args)
	{
		return SceneStartTests.Run(_folder, new[] { "login", "-name", "alice", "-pw", "secret" }.Concat(args).ToArray());
	}

	// The practice battle removes the AI robots that don't move; each destruction lights its robot through BlinkingLights.
	[Fact]
	public void ARemovedRobotsDestructionLogsNoException()
	{
		string output = SignIn("-frames", "800", "-autosp");
		Assert.Contains("PerformVisualDestruction", output);
		Assert.DoesNotContain("Login Flow Error", output);
		Assert.DoesNotContain("NullReferenceException", output);
		Assert.Contains("escaped exceptions 0", output);
	}

	// The auto-save of a changed robot has EditorMachineSnapshot write the bay's icon where MachineIconsDatabase looks for it.
	[Fact]
	public void ASaveInTheGarageWritesTheBaysIcon()
	{
		SignIn("-frames", "500", "-key", "NudgeRight@150");
		string icon = Assert.Single(Directory.GetFiles(Path.Combine(_folder, "GarageSlots"), "slot0.png", SearchOption.AllDirectories));
		Assert.Equal("alice", Path.GetFileName(Path.GetDirectoryName(icon)));
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(icon).Take(4));
	}

	// The chat open from frame 600 to 700 stops the practice battle's time for those 100 frames (1/30 s each), and it goes on after.
	[Fact]
	public void ThePracticeBattlePausesWhileTheChatIsOpen()
	{
		string output = SignIn("-frames", "800", "-autosp", "-key", "ToggleChatActive@600", "-key", "ToggleChatActive@700");
		Match time = Regex.Match(output, @"game time ([\d.]+) s of ([\d.]+) s");
		Assert.True(time.Success, output);
		double paused = double.Parse(time.Groups[2].Value, CultureInfo.InvariantCulture) - double.Parse(time.Groups[1].Value, CultureInfo.InvariantCulture);
		Assert.InRange(paused, 3.3, 3.37);
	}
}
