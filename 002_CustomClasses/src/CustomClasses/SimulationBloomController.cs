/*
 * After framework initialization, adds a FastBloom effect to the main camera using the bloom
 * shader from the asset bundle. Intensity and blur size start from night or day base values and
 * are scaled by the graphics config multipliers.
 */
using Simulation;
using System;
using Svelto.Context;
using UnityEngine;

namespace CustomClasses
{
    class SimulationBloomController : SimpleEngine, IWaitForFrameworkInitialization
    {
        [Svelto.IoC.Inject(true)]
        internal CameraHelper camHelper { get; set; }

        public void OnFrameworkInitialized()
        {
            Utility.Console.SystemLog("Initialize " + GetType().Name);

            string levelName = LobbyClientUnity.levelToEnter;
            var cameraInstance = camHelper.GetMainCamera();

            Camera camera = cameraInstance;
            Build(camera.gameObject);
        }

        void Build(GameObject go)
        {
            FastBloom fastBloom = go.AddComponent<FastBloom>();
            fastBloom.fastBloomShader = AssetBundleContainer.GetShader("Hidden/FastBloom");

            if (LobbyClientUnity.nightBattle)
            {
                fastBloom.intensity = 0.305f * Config.Current.Graphics.BloomIntensityMult;
                fastBloom.blurSize = 6.25f * Config.Current.Graphics.BloomBlurSizeMult;
            }
            else
            {
                fastBloom.intensity = 0.3f * Config.Current.Graphics.BloomIntensityMult;
                fastBloom.blurSize = 5.5f * Config.Current.Graphics.BloomBlurSizeMult;
            }
            // Blur iterations are the quality level minus one, clamped to 1..4; for example, level
            // 3 gives 2, level 0 gives 1 and level 7 gives 4.
            fastBloom.blurIterations = Mathf.Clamp((QualitySettingsUtility.qualityLevel -1), 1, 4);
        }
    }
}
