/*
 * Coordinates selling the robot in the current garage slot. The listener's startSellRobot opens
 * the dialog showing the summed sell price of the robot's cubes. The dialog's confirm event sends
 * a sell request for the current slot behind a loading screen. On success the wallet is updated,
 * the cubes are returned to the inventory and the garage is refreshed before OnRobotSold is
 * raised. The garage-event handlers use the listener and the dialog directly, so both must be
 * registered before those events fire.
 */
using System;
using Mothership;
using Svelto.Context;
using Svelto.IoC;
using Svelto.ServiceLayer;
using UnityEngine;

sealed class SellRobotPresenter : IWaitForFrameworkDestruction, IInitialize {
	public event Action OnRobotSold = delegate() {};

	const string LOADING_SCREEN_NAME = "LoadingScreen";
	const string LOADING_SCREEN_TEXT = "Contacting the server";

	[Inject]
	internal IServiceRequestFactory serviceFactory { private get; set; }
	[Inject]
	internal IWallet wallet { private get; set; }
	[Inject]
	internal IMachineMap machineMap { private get; set; }
	[Inject]
	internal IMachineBuilder machineBuilder { private get; set; }
	[Inject]
	internal ICubeInventory cubeInventory { private get; set; }
	[Inject]
	internal GarageDisplay garageDisplay { private get; set; }
	[Inject]
	internal GUIInputController guiInputController { private get; set; }
	[Inject]
	internal IGameObjectFactory gameObjectFactory { private get; set; }
	[Inject]
	internal CubeDepotCart cubeDepotCart { private get; set; }
	[Inject]
	internal GaragePresenter garage { private get; set; }

	GameObject _loadingIcon;
	SellRobotDialog _sellRobotDialog;
	SellRobotListener _sellRobotListener;

	public void OnFrameworkDestroyed() {
		garage.OnGarageSlotDataUpdated -= HandleOnGarageSlotChangeComplete;
		garageDisplay.OnHideGarage -= HandleOnHideGarage;
		garageDisplay.OnShowGarage -= HandleOnShowGarage;
	}

	public void OnDependenciesInjected() {
		garage.OnGarageSlotDataUpdated += HandleOnGarageSlotChangeComplete;
		garageDisplay.OnHideGarage += HandleOnHideGarage;
		garageDisplay.OnShowGarage += HandleOnShowGarage;
	}

	/// <summary>
	/// Only one listener is tracked, and registering a new one unsubscribes the previous one, so
	/// startSellRobot reaches this presenter through one listener at a time.
	/// </summary>
	public void RegisterSellRobotListener(SellRobotListener sellRobotListener) {
		if (_sellRobotListener != null) {
			_sellRobotListener.startSellRobot -= HandleStartSellRobot;
		}

		_sellRobotListener = sellRobotListener;
		_sellRobotListener.startSellRobot += HandleStartSellRobot;	
	}

	/// <summary>
	/// A listener that is not the current one is ignored, so a late OnDestroy from a replaced
	/// listener cannot clear the newer registration.
	/// </summary>
	public void UnregisterSellRobotListener(SellRobotListener sellRobotListener) {
		if (_sellRobotListener == sellRobotListener) {
			_sellRobotListener.startSellRobot -= HandleStartSellRobot;
			_sellRobotListener = null;
		}
	}

	/// <summary>
	/// The dialog follows the same single-registration rule as the listener.
	/// </summary>
	public void RegisterSellRobotDialog(SellRobotDialog sellrobotDialog) {
		if (_sellRobotDialog != null) {
			_sellRobotDialog.sellSelectedGarageSlotRobot -= HandleSellSelectedGarageSlotRobot;
		}
		
		_sellRobotDialog = sellrobotDialog;
		_sellRobotDialog.sellSelectedGarageSlotRobot += HandleSellSelectedGarageSlotRobot;
	}

	public void UnregisterSellRobotDialog(SellRobotDialog sellrobotDialog) {
		if (_sellRobotDialog == sellrobotDialog) {
			_sellRobotDialog.sellSelectedGarageSlotRobot -= HandleSellSelectedGarageSlotRobot;
			_sellRobotDialog = null;
		}
	}

	void HandleOnShowGarage() {
		UpdateSellButtonstate();
	}

	void HandleOnHideGarage() {
		_sellRobotDialog.gameObject.SetActive(false); // hack: hide the dialog when everthing else GUI related is hidden
	}

	void HandleOnGarageSlotChangeComplete() {
		UpdateSellButtonstate();
	}

	/// <summary>
	/// newScBalance is the uint the server returned for the sale. The dialog is hidden and
	/// OnRobotSold is raised only after both the inventory return and the garage refresh have
	/// called back.
	/// </summary>
	void HandleOnServerAnswerSuccess(uint newScBalance) {
		wallet.SetRPBalance(newScBalance);
		cubeInventory.ReturnCubesAndRefresh(machineMap.GetAllInstantiatedCubes(), () => {
			garage.RefreshGarageData(() => {
				garage.RefreshCurrentGarageSlot();
                garage.SunkCubesInTheInventory();
				HideLoadingScreen();
				_sellRobotDialog.gameObject.SetActive(false);
				OnRobotSold();
			});
		});
		// The cube list is fetched as the argument above before this call removes the garage
		// cubes, and this removal does not wait for either callback.
		machineBuilder.RemoveAllCubesGarage();
	}

	/// <summary>
	/// The loading screen is removed and shortcuts are restored before the error window appears,
	/// and the sell dialog is not hidden here.
	/// </summary>
	void HandleOnServerAnswerFailed(ServiceBehaviour serviceBehaviour) {
		HideLoadingScreen();
		ErrorWindow.ShowStandardErrorWindow(serviceBehaviour);
	}

	void HandleStartSellRobot() {
		_sellRobotDialog.SetSaleEarning(ComputeSaleEarning());
		_sellRobotDialog.gameObject.SetActive(true);
	}

	void HandleSellSelectedGarageSlotRobot() {
		ShowLoadingScreen();
		// The request targets the slot that is current at confirm time, and its uint answer is
		// delivered to HandleOnServerAnswerSuccess.
		ISellRobotRequest request = serviceFactory.Create<ISellRobotRequest, uint>(garage.currentGarageSlot);
		request.SetAnswer(new ServiceAnswer<uint>(HandleOnServerAnswerSuccess, HandleOnServerAnswerFailed));
		request.Execute();
	}

	/// <summary>
	/// The button is enabled only when the current machine has at least one instantiated cube, so
	/// an empty robot cannot be offered for sale.
	/// </summary>
	void UpdateSellButtonstate() {
		if (machineMap.GetAllInstantiatedCubes().Count > 0)
			_sellRobotListener.EnableSellRobotButton();
		else
			_sellRobotListener.DisableSellRobotButton();
	}

	uint ComputeSaleEarning() {
		uint sellPriceForACube;
		uint saleEarning = 0;
		
		var allInstantiatedCubes = machineMap.GetAllInstantiatedCubes();
		foreach (InstantiatedCube cube in allInstantiatedCubes) {
			// The returned price counts only when the out value is not uint.MaxValue. For example,
			// cubes returning 10 and 20, plus a third whose out value is uint.MaxValue, give 30.
			var sellPrice = cubeDepotCart.GetCubeSellPrice(cube.persistentCubeData.cubeType, out sellPriceForACube);
			
			//Make sure the sell price was correctly retrieved
			if (sellPriceForACube != uint.MaxValue)
				saleEarning += sellPrice;
		}

		return saleEarning;
	}

	void ShowLoadingScreen() {
		guiInputController.SetShortCutMode(ShortCutMode.NoKeyboardInputAllowed); //nobody should touch the shortcuts while we are sending the request
		// Only one loading icon is built, so a repeat call while it exists just reapplies the
		// shortcut lock.
		if (_loadingIcon == null) {
			_loadingIcon = gameObjectFactory.Build("GenericLoadingDialog");
			_loadingIcon.name = LOADING_SCREEN_NAME;
			_loadingIcon.SetActive(true);
			_loadingIcon.GetComponent<GenericLoadingScreen>().text = LOADING_SCREEN_TEXT;
		}
	}

	void HideLoadingScreen() {
		guiInputController.SetShortCutMode(ShortCutMode.AllShortCuts);
		// The field keeps pointing at the destroyed object, and Unity compares a destroyed object
		// equal to null, which lets a later ShowLoadingScreen build a new icon.
		if (_loadingIcon != null) {
			GameObject.Destroy(_loadingIcon);
		}
	}
}
