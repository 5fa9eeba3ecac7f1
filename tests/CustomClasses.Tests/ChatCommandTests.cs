using System.Collections.Generic;
using CustomClasses;
using CustomClasses.ChatCommands;
using Svelto.Context;
using Svelto.IoC;
using Xunit;

// A chat line starting with '/' runs the named chat command; moderation commands go to the whisper room.
[Collection("EngineLoop")]
public class ChatCommandTests
{
	[Fact]
	public void ACommandGoesToItsHandlerAndAnUnknownOneIsReported()
	{
		var container = new ContextContainer(new List<object>(), new BaseContainerHooks());
		container.Bind<IDispatchWorldSwitching>().AsSingle<WorldSwitching>();
		container.Bind<Svelto.ServiceLayer.IServiceRequestFactory>().AsSingle<WebStorageRequestFactory>();
		// The chat's settings, filters, dialogues, ignore list and the replay manager need the servers and the GUI; they stay out.
		container.Bind<IgnoreList>().AsInstance<IgnoreList>(null);
		container.Bind<ChatSettings>().AsInstance<ChatSettings>(null);
		container.Bind<ChatWarningDialogue>().AsInstance<ChatWarningDialogue>(null);
		container.Bind<ProfanityFilter>().AsInstance<ProfanityFilter>(null);
		container.Bind<GUIInputController>().AsInstance<GUIInputController>(null);
		container.Bind<CustomClasses.ReplaySystem.ReplayManager>().AsInstance<CustomClasses.ReplaySystem.ReplayManager>(null);
		container.Bind<ChatController>().AsInstance(new ChatController(ChatControllerMode.Mothership));
		container.Bind<ChatCommandRegistry>().AsInstance(new ChatCommandRegistry(container));
		var chat = container.Build<ChatController>();
		var widget = new UnityEngine.GameObject("chat").AddComponent<HUDChatWidget>();
		widget.serverText = new UILabel[0];
		widget.serverTextBackground = widget.gameObject.AddComponent<UISprite>();
		chat.RegisterWidget(widget);
		container.Build<ChatCommandRegistry>().OnFrameworkInitialized();
		var log = new List<string>();
		Utility.Console.OnLog listener = (text, type) => log.Add(text);
		Utility.Console.LogCallback += listener;

		chat.ProcessCommand("suspend bob cheating again");
		chat.ProcessCommand("dance now");
		Utility.Console.LogCallback -= listener;

		Assert.Contains(log, line => line.StartsWith("Tried to send Suspend message"));
		Assert.Contains(log, line => line.Contains("dance: unrecognised command"));
		Assert.DoesNotContain(log, line => line.Contains("An error occured"));
	}
}
