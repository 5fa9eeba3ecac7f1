/*
 * Drives the classic mode button. Awake loads the info label templates and registers the
 * lock-state objects for the cooldown, CPU and platoon states with the state manager. Callers push
 * in the current state, the countdown and the megabot numbers. A click opens the battle countdown
 * screen only when the mode is available.
 */
using UnityEngine;
using Svelto.IoC;

namespace Mothership
{
	public class ClassicModeButton : MonoBehaviour
	{
		[Inject(true)]
		internal GUIInputController guiInputController { private get; set; }

		[Inject(true)]
		internal BossBattle bossBattle { private get; set; }

		[Inject(true)]
		internal DesiredGameMode desiredGameMode { private get; set; }

		[Inject(true)]
		internal ClassicModeAvailability classicModeAvailability { private get; set; }

		public void SetButtonState(GameModeAvailabilityState state)
		{
			this._stateManager.SetState(state);
		}

		public void SetCooldownTime(int seconds)
		{
			if (this.countdownLabel)
			{
				this.countdownLabel.text = GuiUtilities.FormatTimeHMMSS(seconds);
			}
		}

		public void SetMegabotCpu(uint megaBossCpu)
		{
			if (this.countdownInfoLabel)
			{
				// Each template is filled once: after the placeholder is replaced, later calls
				// change nothing until Awake restores the text.
				this.countdownInfoLabel.text = this.countdownInfoLabel.text.Replace(this.minCpuString, megaBossCpu.ToString());
			}
			this.cpuInfoLabel.text = this.cpuInfoLabel.text.Replace(this.minCpuString, megaBossCpu.ToString());
		}

		public void SetMegabotTier(uint megaBossTier)
		{
			if (this.countdownInfoLabel)
			{
				// The countdown text shows the tier below the megabot tier; e.g. megabot tier 5
				// puts 4 there and 5 in the CPU text.
				this.countdownInfoLabel.text = this.countdownInfoLabel.text.Replace(this.maxTierString, (megaBossTier - 1U).ToString());
			}
			this.cpuInfoLabel.text = this.cpuInfoLabel.text.Replace(this.maxTierString, megaBossTier.ToString());
		}

		private void Awake()
		{
			if (this.countdownInfoLabel)
			{
				this.countdownInfoLabel.text = this.countdownInfoText;
			}
			if (this.cpuInfoLabel)
			{
				this.cpuInfoLabel.text = this.cpuInfoText;
			}
			this._stateManager.SetNguiButtons(base.GetComponents<UIButton>());
			this._stateManager.AddLockState(GameModeAvailabilityState.CooldownLocked, this.cooldownLockedState);
			this._stateManager.AddLockState(GameModeAvailabilityState.CpuLocked, this.cpuLockedState);
			this._stateManager.AddLockState(GameModeAvailabilityState.PlatoonLocked, this.platoonLockedState);
		}

		private void OnClick()
		{
			// Availability is read again at click time, so any state other than Enabled ignores
			// the click.
			if (this.classicModeAvailability.GetBattleAvailability() == GameModeAvailabilityState.Enabled)
			{
				this.desiredGameMode.desiredMode = GameModeType.ClassicMode;
				this.guiInputController.ChangeScreenState(GuiScreens.BattleCountdown, GuiInputType.Toggle);
			}
		}

		public GameObject cooldownLockedState;

		public GameObject cpuLockedState;

		public GameObject platoonLockedState;

		public UILabel countdownLabel;

		public UILabel countdownInfoLabel;

		public UILabel cpuInfoLabel;

		public string countdownInfoText;

		public string cpuInfoText;

		/// <summary>
		/// Placeholders that the Set methods search for in the label templates.
		/// </summary>
		public string maxTierString = "{MAX_TIER}";

		public string minCpuString = "{MIN_CPU}";

		private EnterPlanetButtonStateManager _stateManager = new EnterPlanetButtonStateManager();
	}
}
