using System;
using System.IO;
using Xunit;

// Jobs 1 and 18 against the server stand-ins: each run is a player process started at the login scene, with a store of its own.
public class OnlineServicesTests
{
	static string NewPlayerFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "rc15-online-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		return folder;
	}

	[Fact]
	public void SignInRunsTheMothershipStartUpFlowToTheLobby()
	{
		string output = SceneStartTests.Run(NewPlayerFolder(), "login", "-name", "alice", "-pw", "secret", "-frames", "400");
		Assert.Contains("context EditorContext: MainLevel built, container ContextContainer", output);
		Assert.Contains("[ReplayManager] Command line replay not found", output);
		Assert.Contains("Connecting to lobby", output);
		Assert.Contains("escaped exceptions 0", output);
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
