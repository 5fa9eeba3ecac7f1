/*
 * Connects a UI button to the sell-robot flow. A Confirm message from the signal chain raises
 * startSellRobot. The presenter subscribes to that event when this component registers itself
 * after injection, and the presenter enables or disables the button.
 */
using System;
using UnityEngine;
using Svelto.IoC;
using Svelto.Communication.SignalChain;

public class SellRobotListener : MonoBehaviour, IChainListener, IInitialize {
	public event Action startSellRobot = delegate() {};
	public UIButton startSellRobotButton;

	[Inject]
	internal SellRobotPresenter sellRobotPresenter { get; private set; }

	public void Listen<T>(T message) {
		if (message is ButtonType) {
			// The message is converted through Convert.ToInt32 because a generic T cannot be cast
			// straight to the enum.
			ButtonType type = (ButtonType)Convert.ToInt32(message);
			switch (type) {
			case ButtonType.Confirm:
				HandleOnConfirm();
				break;
			}
		}
	}

	public void OnDependenciesInjected() {
		sellRobotPresenter.RegisterSellRobotListener(this);
	}

	void OnDestroy() {
		sellRobotPresenter.UnregisterSellRobotListener(this);
	}

	public void EnableSellRobotButton() {
		startSellRobotButton.isEnabled = true;
	}

	public void DisableSellRobotButton() {
		startSellRobotButton.isEnabled = false;
	}

	void HandleOnConfirm() {
		startSellRobot();
	}
}
