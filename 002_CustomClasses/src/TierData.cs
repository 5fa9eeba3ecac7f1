using System;
using System.Collections.Generic;
using Svelto.IoC;
using Svelto.ServiceLayer;

/// <summary>
/// The per-tier limits, loaded once from the service when built. Listeners registered before the
/// load are called when it arrives, later ones at once.
/// </summary>
internal sealed class TierData : ITierData, IInitialize
{
	[Inject(true)]
	internal IServiceRequestFactory serviceRequestFactory { private get; set; }

	LoadTierDataResponse _data;

	event Action<List<float>, List<uint>, List<uint>, List<string>> _onTierDataLoaded = delegate { };
	event Action<List<uint>> _onFusionShieldTierDataLoaded = delegate { };

	public void OnDependenciesInjected()
	{
		ILoadTierDataRequest request = serviceRequestFactory.Create<ILoadTierDataRequest>();
		request.SetAnswer(new ServiceAnswer<LoadTierDataResponse>(OnTierDataLoaded, ErrorWindow.ShowStandardErrorWindow));
		request.Execute();
	}

	public void RegisterOnTierDataLoaded(Action<List<float>, List<uint>, List<uint>, List<string>> action)
	{
		if (_data != null)
			action(_data.rating, _data.cpu, _data.minCPU, _data.pretty);
		else
			_onTierDataLoaded += action;
	}

	public void RegisterOnFusionShieldTierDataLoaded(Action<List<uint>> action)
	{
		if (_data != null)
			action(_data.fusionShieldHPS);
		else
			_onFusionShieldTierDataLoaded += action;
	}

	void OnTierDataLoaded(LoadTierDataResponse data)
	{
		_data = data;
		_onTierDataLoaded(data.rating, data.cpu, data.minCPU, data.pretty);
		_onFusionShieldTierDataLoaded(data.fusionShieldHPS);
		_onTierDataLoaded = delegate { };
		_onFusionShieldTierDataLoaded = delegate { };
	}
}
