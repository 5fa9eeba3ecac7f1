using System;
using System.IO;
using Xunit;

// Chat and the social service against their server stand-ins: each run is a player process signed in from the login scene;
// the runs of one test share the store, so a second user is one who signed in in an earlier run.
public class SocialTests
{
	readonly string _folder = Path.Combine(Path.GetTempPath(), "rc15-social-" + Guid.NewGuid().ToString("N"));

	string SignIn(string name, params string[] args)
	{
		string[] login = { "login", "-name", name, "-pw", "secret", "-frames", "300", "-click", "SocialButton@150" };
		string[] all = new string[login.Length + args.Length];
		login.CopyTo(all, 0);
		args.CopyTo(all, login.Length);
		return SceneStartTests.Run(_folder, all);
	}

	[Fact]
	public void TypedChatLinesCommandsAndWhispersAreAnswered()
	{
		string output = SceneStartTests.Run(_folder, "login", "-name", "alice", "-pw", "secret", "-frames", "400", "-type", "editText", "hello there@300",
			"-type", "editText", "/w bob hi@310", "-type", "editText", "/discord@320", "-type", "editText", "/frobnicate x@330", "-print", "HUDChatWidget@350");
		Assert.Contains("Connected to [b]Lobby.neutral.0[/b] chat", output);
		Assert.Contains("<alice>[-] [FFFFFF]hello there", output);
		Assert.Contains("User is not online", output);
		Assert.Contains("Cannot open Discord invite link - Discord link not found.", output);
		Assert.Contains("frobnicate: unrecognised command", output);
	}

	[Fact]
	public void AFriendInviteIsAcceptedInTheInviteesNextRun()
	{
		SignIn("bob");
		string alice = SignIn("alice", "-type", "_friendSearchEdit", "nobody@151", "-click", "InviteFriend@152", "-print", "_friendNotFoundPanel@160",
			"-type", "_friendSearchEdit", "bob@161", "-click", "InviteFriend@162", "-print", "_friendPlayerList@170");
		Assert.Contains("label Text: Unable to invite friend\r\nUser does not exist", alice);
		Assert.Contains("label Friend(Clone): bob", alice);

		string bob = SignIn("bob", "-click", "alice@152", "-print", "_friendPlayerList@153", "-click", "ACCEPT REQUEST@154");
		Assert.Contains("label Friend(Clone): alice", bob);
		Assert.Contains("ACCEPT REQUEST", bob);

		alice = SignIn("alice", "-click", "bob@151", "-print", "_friendPlayerList@152");
		Assert.Contains("label Friend(Clone): bob", alice);
		Assert.Contains("REMOVE FRIEND", alice);
	}

	[Fact]
	public void APlatoonInviteAcceptedShowsBothMembersUntilOneLeaves()
	{
		SignIn("bob");
		SignIn("alice", "-click", "platoonButton@151", "-type", "_platoonOwnerSearchEdit", "bob@160", "-click", "InviteToPlatoon@161");
		string bob = SignIn("bob", "-click", "platoonButton@151", "-print", "userNameLabel@160", "-click", "AcceptPlatoonInvite@161", "-print", "_platoonPlayerList@170");
		Assert.Contains("label userNameLabel: alice", bob);
		Assert.Contains("label Member(Clone): bob", bob);

		string alice = SignIn("alice", "-click", "platoonButton@151", "-print", "_platoonPlayerList@170");
		Assert.Contains("label Member(Clone): alice", alice);
		Assert.Contains("label Member(Clone): bob", alice);

		SignIn("bob", "-click", "platoonButton@151", "-click", "LeavePlatoon@161");
		alice = SignIn("alice", "-click", "platoonButton@151", "-print", "_platoonPlayerList@170");
		Assert.DoesNotContain("label Member(Clone): bob", alice);
	}
}
