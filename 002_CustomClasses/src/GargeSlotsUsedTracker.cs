using System.Collections;
using Svelto.IoC;
using Svelto.ServiceLayer;

/// <summary>
/// Reports for analytics how many garage slots hold a robot each time the player leaves the
/// garage for a multiplayer battle.
/// </summary>
internal sealed class GargeSlotsUsedTracker : IInitialize
{
	[Inject] internal IDispatchWorldSwitching worldSwitch { private get; set; }
	[Inject] internal IServiceRequestFactory serviceFactory { private get; set; }

	public void OnDependenciesInjected()
	{
		worldSwitch.OnWorldIsSwitching.Add(OnWorldSwitching());
	}

	IEnumerator OnWorldSwitching()
	{
		if (WorldSwitching.IsMultiplayer())
		{
			ILoadGarageDataRequest request = serviceFactory.Create<ILoadGarageDataRequest>();
			request.SetAnswer(new ServiceAnswer<LoadGarageDataRequestResponse>(OnGarageDataLoaded, ErrorWindow.ShowStandardErrorWindow));
			request.Execute();
		}
		yield break;
	}

	void OnGarageDataLoaded(LoadGarageDataRequestResponse response)
	{
		int used = 0;
		foreach (GarageSlotDependency slot in response.garageSlots)
		{
			if (slot.numberCubes > 0)
				used++;
		}
		AnalyticsEvent.BI_ReportNumGaragesUsed(used);
	}
}
