using Simulation;
using Svelto.IoC;
using UnityEngine;

/// <summary>
/// A headlight cube: its lights follow the owner's headlight toggle, and stay off while the
/// machine is hidden from view.
/// </summary>
public sealed class HeadLightSwitch : MonoBehaviour, IInitialize
{
	Light[] _lights;
	bool _switchedOn = true;

	[Inject(true)]
	internal HeadLightManager headLightManager { private get; set; }

	public bool isHidden;

	public void OnDependenciesInjected()
	{
		_lights = GetComponentsInChildren<Light>(true);
		headLightManager.RegisterLight(this, OnSwitch);
	}

	void OnDestroy()
	{
		if (headLightManager != null)
			headLightManager.UnRegisterLight(this, OnSwitch);
	}

	public void SetVisible(bool visible)
	{
		isHidden = !visible;
		Apply();
	}

	void OnSwitch(bool switchedOn)
	{
		_switchedOn = switchedOn;
		Apply();
	}

	void Apply()
	{
		if (_lights == null)
			return;

		for (int i = 0; i < _lights.Length; i++)
			_lights[i].enabled = _switchedOn && !isHidden;
	}
}
