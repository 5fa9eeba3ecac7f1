/*
 * Once the framework is initialized, finds the scene's sun light and spawns a lens flare prefab
 * chosen by level name, rotated to match the sun. It then subscribes to zoom changes and dims the
 * flare while zoomed. If no sun is found, no flare is created and no zoom handler is registered.
 * Any exception during setup is logged with the class name.
 */
using UnityEngine;
using Simulation;
using System;
using DesignByContract;
using Svelto.Context;

namespace CustomClasses
{
    internal class SimulationSunFlareController : IWaitForFrameworkInitialization
    {
        [Svelto.IoC.Inject(true)]
        internal ZoomMode zoomMode { private get; set; }

        private LensFlare _flare;
        /// <summary>
        /// The prefab's brightness, used as the base for zoom scaling so repeated zoom changes
        /// don't compound.
        /// </summary>
        private float _flareOriginalBrightness;

        public void OnFrameworkInitialized()
        {
            try
            {
                string levelName = LobbyClientUnity.levelToEnter;
                Light sun = GraphicsUtilities.FindSun();
                if (sun != null)
                {
                    GameObject original;
                    // The exact level-name test ignores case, while the Neptune test is a
                    // case-sensitive substring check; every other level gets the MarsFlare prefab.
                    if (levelName.Equals("RC_Planet_Mars_02", StringComparison.InvariantCultureIgnoreCase))
                    {
                        original = AssetBundleContainer.LoadGameObject("TihoniumFlare", "Graphics");
                    }
                    else if (levelName.Contains("Neptune"))
                    {
                        original = AssetBundleContainer.LoadGameObject("NeptuneFlare", "Graphics");
                    }
                    else
                    {
                        original = AssetBundleContainer.LoadGameObject("MarsFlare", "Graphics");
                    }
                    Check.Require(original != null, "No flare prefab found. map: " + levelName);

                    GameObject gameObject = (UnityEngine.Object.Instantiate(original) as GameObject);
                    gameObject.transform.rotation = sun.transform.rotation;

                    _flare = gameObject.GetComponent<LensFlare>();
                    if (_flare)
                    {
                        _flareOriginalBrightness = _flare.brightness;
                    }

                    zoomMode.OnZoomModeChange += OnZoom;
                }
            }
            catch (Exception ex)
            {
                Utility.Console.LogError(new Exception("Error occured while initiating " + GetType().Name, ex));
            }

        }

        private void OnZoom(ZoomType zoomMode, float _)
        {
            if (_flare != null)
            {
                switch (zoomMode)
                {
                    case ZoomType.NoZoom:
                        _flare.brightness = _flareOriginalBrightness;
                        break;
                    case ZoomType.Zoomed:
                        // Zooming cuts brightness to 40 percent, so 1.0 becomes 0.4; any other
                        // zoom type restores the original brightness.
                        _flare.brightness = _flareOriginalBrightness * 0.4f;
                        break;
                    default:
                        _flare.brightness = _flareOriginalBrightness;
                        break;
                }
            }
        }
    }
}
