/*
 * With a subscription it switches one widget off and applies the premium colour; without one it
 * turns the widget back on with the other colour. It refreshes on injection and on each enable,
 * skipping any enable that happens before injection.
 */
using Svelto.IoC;
using UnityEngine;

public class PlatoonListPremiumToggle : MonoBehaviour, IInitialize
{
	public UIWidget widgetToTurnOff;

	public UIWidget widgetToColourInPremium;

	public Color notPremium = new Color(0.1137f, 0.2314f, 0.3608f);

	public Color premium = new Color(0.1137f, 0.2314f, 0.3608f);

	[Inject(true)]
	internal PremiumMembership premiumMembership { private get; set; }

	private void OnEnable()
	{
		if (premiumMembership != null)
		{
			UpdateWidgets();
		}
	}

	public void OnDependenciesInjected()
	{
		UpdateWidgets();
	}

	private void UpdateWidgets()
	{
		if (premiumMembership.hasSubscription)
		{
			widgetToTurnOff.enabled = false;
			widgetToColourInPremium.color = premium;
		}
		else
		{
			widgetToTurnOff.enabled = true;
			widgetToColourInPremium.color = notPremium;
		}
	}
}
