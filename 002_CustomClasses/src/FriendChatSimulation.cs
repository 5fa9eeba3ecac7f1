/*
 * Once the framework is initialized, joins a chat for each key in FriendManager's private chat
 * table, passing that key's stored value and keeping the chat hidden.
 */
using Svelto.Context;
using Svelto.IoC;
using Framework.ES;

internal class FriendChatSimulation : IWaitForFrameworkInitialization, IComponent
{
	// Properties
	[Inject(true)]
	private ChatController chatController
	{
		get;
		set;
	}

	// Methods
	public void OnFrameworkInitialized()
	{
		foreach (string friend in FriendManager._privateChats.Keys)
		{
			chatController.JoinFriendChat(friend, FriendManager._privateChats[friend], autoShow: false);
		}
	}
}
