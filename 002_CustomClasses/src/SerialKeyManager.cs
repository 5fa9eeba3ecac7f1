/*
 * Redeems a player-entered code as either a serial key or a promo code by sending the matching
 * service request. Success on either path refreshes the wallet, premium state, tech tree, CPU
 * bonus and tech points. It then reloads the inventory and garage and rebuilds the robot of the
 * slot that was current when the refresh began. Failure shows an error window, and optional
 * callbacks report either outcome to the caller.
 */
using Mothership;
using Services.Web.Internal;
using Svelto.IoC;
using Svelto.ServiceLayer;
using System;
using System.Text.RegularExpressions;

sealed class SerialKeyManager {
	[Inject]
	internal IServiceRequestFactory serviceFactory { private get; set; }
	[Inject]
	internal IWallet wallet { private get; set; }
	[Inject]
	internal TechPointBalance techPointBalance { private get; set; }
	[Inject]
	internal GaragePresenter garage { private get; set; }
	[Inject]
	internal PremiumMembership premiumMembership { private get; set; }
	[Inject]
	internal ICubeInventory cubeInventory { private get; set; }
	[Inject]
	internal TechTreeDisplay techTreeDisplay { private get; set; }
	[Inject]
	internal ICPUBonus cpuBonus { private get; set; }

	/// <summary>
	/// Matches an optional alphanumeric prefix and optional dash, then four dash-separated groups
	/// of four uppercase letters or digits, for example ABCD-EFGH-IJKL-MNOP or
	/// PRE-ABCD-EFGH-IJKL-MNOP.
	/// </summary>
	readonly Regex serialKeyRegex = new Regex("^[A-Z0-9]*-?([A-Z0-9]{4}-){3}[A-Z0-9]{4}$");

	bool IsSerialKey(string key) {
		return serialKeyRegex.IsMatch(key);
	}

	public void ApplySerialOrPromo(string code, Action successCallback = null, Action failCallback = null) {
		// The code is upper-cased for both the match and the serial request, so lower-case keys
		// are accepted, while promo codes are sent unchanged.
		if (IsSerialKey(code.ToUpperInvariant())) {
			//it's a serial key
			var request = serviceFactory.Create<IApplySerialKeyRequest, string>(code.ToUpperInvariant());
			request.SetAnswer(
				new ServiceAnswer<ApplySerialKeyAnswer>((answer) => { OnSerialKeyApplied(answer, successCallback); },
										   (serviceBehavior) => { OnRequestFailed(serviceBehavior, failCallback); }));
			request.Execute();
		}
		else {
			//it's a promo code
			var request = serviceFactory.Create<IApplyPromoCodeRequest, string>(code);
			request.SetAnswer(
				new ServiceAnswer(() => { OnPromotionApplied(successCallback); },
									(serviceBehavior) => { OnRequestFailed(serviceBehavior, failCallback); }));
			request.Execute();
		}
	}

	void OnSerialKeyApplied(ApplySerialKeyAnswer answer, Action successCallback) {
		string promoidtag = answer.promoID;
		float promoidvalue = answer.value;
		GameAnalyticsHelper.TrackSerialKeyApplication( promoidtag, promoidvalue );
		RefreshData();
		if (successCallback != null) {
			successCallback();
		}
	}

	void OnPromotionApplied(Action successCallback) {
		RefreshData();
		if (successCallback != null) {
			successCallback();
		}
	}

	void RefreshData() {
		wallet.RefreshBalance();
		premiumMembership.LoadPremiumUserState(true);
		techTreeDisplay.Refresh();
		cpuBonus.Refresh();
		techPointBalance.LoadTechPoints();

		// The slot is read before the asynchronous refresh, so the slot rebuilt later is the one
		// current now even if the selection changes meanwhile.
		var bay = CacheDTO.currentGarageSlot[0];
		cubeInventory.Refresh(() => {
			var capturedbay = bay;
			garage.LoadGarageData();
			garage.RunWhenGarageLoaded(() => {
				this.OnGarageLoaded( capturedbay );
			});
		});
	}

	/// <summary>
	/// Runs only after the garage load started in RefreshData has finished, and bay is the slot
	/// captured before that refresh.
	/// </summary>
	void OnGarageLoaded( uint bay ) {
		CacheDTO.garageSlots[ bay ].machineModel = null;
		garage.LoadAndBuildRobotInMothership();
	}

	/// <summary>
	/// The error window's button callback does nothing, and failCallback runs as soon as
	/// ShowErrorWindow returns.
	/// </summary>
	void OnRequestFailed(ServiceBehaviour behaviour, Action failCallback) {
		ErrorWindow.ShowErrorWindow(new GenericErrorData(behaviour.errorTitle, behaviour.errorBody, "OK", () => { }));
		if (failCallback != null) {
			failCallback();
		}
	}
}
