/*
 * A blocking object that registers itself with the platoon presenter on Start, then hides itself
 * until SetActive(true) shows it again.
 */
using Mothership;
using Svelto.IoC;
using UnityEngine;

public sealed class PlatoonBlocker : MonoBehaviour
{
	[Inject(true)]
	internal PlatoonPresenter platoonPresenter { private get; set; }

	private void Start()
	{
		platoonPresenter.RegisterPlatoonBlocker(this);
		SetActive(false);
	}

	public void SetActive(bool active)
	{
		base.gameObject.SetActive(active);
	}
}
