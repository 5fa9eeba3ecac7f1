/*
 * Shows or hides the first-victory bonus panel. It hides the panel when a repair starts or a bonus
 * is awarded. It re-checks visibility when a repair finishes or when garage data loads or updates.
 * SetDailyWinPanel must supply the view before any of these events fire, because every handler
 * uses it directly.
 */
using Svelto.IoC;

internal sealed class FirstVictoryBonusPresenter : IInitialize
{
	// Fields
	private FirstVictoryBonusView _bonusView;

	// Properties
	[Inject(true)]
	internal AutoRepairController repairController
	{
		private get;
		set;
	}
	[Inject(true)]
	internal GUIInputController guiInputController
	{
		private get;
		set;
	}
	[Inject(true)]
	internal GaragePresenter garage
	{
		private get;
		set;
	}
	[Inject(true)]
	internal Mothership.FirstVictoryBonusController bonusController
	{
		private get;
		set;
	}

	// Methods
	public void SetDailyWinPanel(FirstVictoryBonusView view)
	{
		_bonusView = view;
		_bonusView.Hide();
	}
	public void OnDependenciesInjected()
	{
		garage.OnGarageLoaded += HandleOnGarageLoaded;
		garage.OnGarageSlotDataUpdated += HandleOnGarageLoaded;
		repairController.OnStartRepair += HidePanel;
		repairController.OnFinishRepair += TryShowPanel;
		bonusController.OnBonusAwarded += HidePanel;
	}
	private void HidePanel()
	{
		_bonusView.Hide();
	}
	private void TryShowPanel()
	{
		// Shown only when no repair is needed and the current slot's reward state is true; any
		// other combination hides it.
		if (!repairController.needToRepair && garage.CurrentSlotRewardState)
		{
			_bonusView.Show();
		}
		else
		{
			_bonusView.Hide();
		}
	}
	private void HandleOnGarageLoaded()
	{
		TryShowPanel();
	}
	/// <summary>
	/// Removes the same five subscriptions added in OnDependenciesInjected.
	/// </summary>
	public void OnDestroy()
	{
		garage.OnGarageLoaded -= HandleOnGarageLoaded;
		garage.OnGarageSlotDataUpdated -= HandleOnGarageLoaded;
		repairController.OnStartRepair -= HidePanel;
		repairController.OnFinishRepair -= TryShowPanel;
		bonusController.OnBonusAwarded -= HidePanel;
	}
}
