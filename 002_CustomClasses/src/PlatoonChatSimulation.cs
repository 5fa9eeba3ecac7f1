/*
 * At framework initialisation it sends one platoon data request. It joins that platoon's chat
 * room, or leaves platoon chat if the player is not in a platoon, and a failed request shows the
 * standard error window.
 */
using Framework.ES;
using Svelto.Context;
using Svelto.IoC;
using Svelto.ServiceLayer;

internal class PlatoonChatSimulation : IWaitForFrameworkInitialization, IComponent
{
	[Inject(true)]
	private ChatController chatController { get; set; }

	[Inject(true)]
	private SocialServiceLayer.ISocialRequestFactory socialRequestFactory { get; set; }

	public void OnFrameworkInitialized()
	{
		socialRequestFactory.Create<SocialServiceLayer.IGetPlatoonDataRequest>().SetAnswer(new ServiceAnswer<Platoon>(OnGetPlatoonData, ErrorWindow.ShowStandardErrorWindow)).Execute();
	}

	private void OnGetPlatoonData(Platoon platoon)
	{
		if (platoon.isInPlatoon)
		{
			chatController.JoinPlatoon(platoon.platoonId);
		}
		else
		{
			chatController.LeavePlatoon();
		}
	}
}
