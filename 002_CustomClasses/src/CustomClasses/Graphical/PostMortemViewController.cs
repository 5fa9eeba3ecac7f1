/*
 * Adds a grayscale image effect to the main camera at framework start, disabled. It registers with
 * the spectator-mode activator so the effect is on exactly while spectator mode is shown.
 */
using UnityEngine;
using CustomClasses;
using Simulation;
using Svelto.Context;
using Svelto.IoC;

namespace CustomClasses.Graphical
{
	internal class PostMortemViewController : SimpleEngine, IWaitForFrameworkInitialization
	{
		[Inject(true)]
		internal global::Simulation.ISpectatorModeActivator spectatorModeActivator { get; set; }

		private SepiaToneEffect _effectController;

		public void OnFrameworkInitialized()
		{
			spectatorModeActivator.Register(new System.Action<int, bool>(OnToggleSpectatorMode));

			Camera mainCam = Camera.main;
			_effectController = mainCam.gameObject.AddComponent<SepiaToneEffect>();
			_effectController.shader = AssetBundleContainer.GetShader("Hidden/Grayscale Effect");
			_effectController.enabled = false;
		}

		/// <summary>
		/// The player id is ignored; only the flag matters.
		/// </summary>
		private void OnToggleSpectatorMode(int playerId, bool shouldShowSpectateMode)
		{
			_effectController.enabled = shouldShowSpectateMode;
		}
	}
}
