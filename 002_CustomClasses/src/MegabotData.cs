using System;
using Svelto.IoC;
using Svelto.ServiceLayer;

/// <summary>
/// The megabot limits (the tier from which a robot counts as a megabot and the CPU of a mega
/// boss), loaded once from the service when built. Each registered callback runs once: when the
/// data arrives, or at once if it already has.
/// </summary>
internal sealed class MegabotData : IInitialize
{
	[Inject(true)]
	internal IServiceRequestFactory serviceRequestFactory { private get; set; }

	LoadMegabotDataDependency _data;
	Action<LoadMegabotDataDependency> _onLoaded = delegate { };

	public void OnDependenciesInjected()
	{
		ILoadMegabotDataRequest request = serviceRequestFactory.Create<ILoadMegabotDataRequest>();
		request.SetAnswer(new ServiceAnswer<LoadMegabotDataDependency>(OnMegabotDataLoaded, ErrorWindow.ShowStandardErrorWindow));
		request.Execute();
	}

	public void RegisterOnMegabotDataLoaded(Action<LoadMegabotDataDependency> action)
	{
		if (_data != null)
			action(_data);
		else
			_onLoaded += action;
	}

	void OnMegabotDataLoaded(LoadMegabotDataDependency data)
	{
		_data = data;
		Action<LoadMegabotDataDependency> onLoaded = _onLoaded;
		_onLoaded = delegate { };
		onLoaded(data);
	}
}
