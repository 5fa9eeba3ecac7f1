/*
 * Keeps the chat's platoon room in step with platoon membership. On framework initialisation it
 * fetches current platoon data and subscribes to updates, and it unsubscribes when the framework
 * is destroyed.
 */
using Framework.ES;
using Svelto.Context;
using Svelto.IoC;

internal class PlatoonChatMotherShip : IWaitForFrameworkDestruction, IWaitForFrameworkInitialization, IComponent
{
	/// <summary>
	/// Id of the platoon room last joined, or null. Comparing against it stops the same room being
	/// joined twice and allows a leave only after a join.
	/// </summary>
	private string joinedChatRoom;

	[Inject(true)]
	private ChatController chatController { get; set; }

	public void OnFrameworkInitialized()
	{
		chatController.GetPlatoonData(delegate(Platoon platoon)
		{
			if (platoon.isInPlatoon && platoon.platoonId != joinedChatRoom)
			{
				joinedChatRoom = platoon.platoonId;
				chatController.JoinPlatoon(joinedChatRoom);
			}
		});
		chatController.onPlatoonUpdate += PlatoonUpdate;
	}

	public void OnFrameworkDestroyed()
	{
		chatController.onPlatoonUpdate -= PlatoonUpdate;
	}

	public void PlatoonUpdate(Platoon platoon)
	{
		if (platoon.isInPlatoon && platoon.platoonId != joinedChatRoom)
		{
			joinedChatRoom = platoon.platoonId;
			chatController.JoinPlatoon(joinedChatRoom);
		}
		else if (!platoon.isInPlatoon && joinedChatRoom != null)
		{
			chatController.LeavePlatoon();
			joinedChatRoom = null;
		}
	}
}
