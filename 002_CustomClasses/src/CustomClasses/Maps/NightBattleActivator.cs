using CustomClasses.ReplaySystem;
using Console = Utility.Console;
using Svelto.Context;
using UnityEngine;

namespace CustomClasses.Maps
{
    /// <summary>
    /// Darkens the loaded level for a night battle when the framework starts, and restores the
    /// shadow distance when it is destroyed.
    /// </summary>
    internal class NightBattleActivator : IWaitForFrameworkInitialization, IWaitForFrameworkDestruction
    {
        /// <summary>
        /// This is the first build version that has the modernized line rendering and all the other newness
        /// </summary>
        internal const int NEW_NIGHT_VER = 6323;
        private const float DEFAULT_INTENSITY_MULT = .33f;
        private const float DEFAULT_INTENSITY_MULT_OLD = .4f;
        private readonly Color TARGET_FOG_COLOR = new Color(0f, (22f/255), (57f/255));
        private readonly Color TARGET_FOG_COLOR_OLD = new Color(0f, 5 / 1000f, 11 / 1000f);
        private float _originalShadowDist = -1f;
        internal static Material mothershipSkybox;

        private bool _oldNightMode; // true only if the replay was not recorded with latest night mode

        public void OnFrameworkInitialized()
        {
            // Replays recorded before NEW_NIGHT_VER get the older night look, so they play back as
            // they were recorded.
            _oldNightMode = ReplayStatic.CompatibilityGameVersion < NEW_NIGHT_VER;
            Activate();
        }

        public void OnFrameworkDestroyed()
        {
            // Restore original shadow distance if we changed it
            if (_originalShadowDist > 0f)
            {
                QualitySettings.shadowDistance = _originalShadowDist;
            }
        }

        private void Activate()
        {
            Light sun = GraphicsUtilities.FindSun();
            if (sun == null)
            {
                Console.LogError("Could not find sun on " + LobbyClientUnity.levelToEnter);
                return;
            }

            // disable flares
            LensFlare[] flares = null;
            // Lens flares are searched under the sun's parent when it has one, so flares on
            // sibling objects are covered too.
            if (sun.transform.parent == null)
            {
                flares = sun.transform.GetComponentsInChildren<LensFlare>();
            }
            else
            {
                flares = sun.transform.parent.GetComponentsInChildren<LensFlare>();
            }
            if (flares != null && flares.Length > 0)
            {
                foreach (LensFlare flare in flares)
                {
                    flare.enabled = false;
                }
            }

            // Apply dim lighting
            if (_oldNightMode)
            {
                sun.intensity *= DEFAULT_INTENSITY_MULT_OLD;
            }
            else
            {
                sun.intensity *= DEFAULT_INTENSITY_MULT;
            }

            // Change the direct directional light color to a more blue tone
            Color sunColor = sun.color;
            // Blue is left as it was, while red drops to 60% and green to 71%. White becomes (0.6,
            // 0.71, 1).
            sunColor.r *= 0.6f;
            sunColor.g *= 0.71f;
            sun.color = sunColor;

            // make fog more blue
            if (LobbyClientUnity.isHalloweenBattle)
            {
                RenderSettings.fogColor = new Color(12f / 255, 15 / 255f, 10 / 255f);
            }
            else if (_oldNightMode)
            {
                Color col = RenderSettings.fogColor;
                col.r *= 0.6f;
                col.g *= 0.71f;
                // A 0.925 blend keeps only 7.5% of the tinted original fog colour.
                RenderSettings.fogColor = Color.Lerp(col, TARGET_FOG_COLOR_OLD, 0.925f);
            }
            else
            {
                RenderSettings.fogColor = TARGET_FOG_COLOR;
            }
            // This darkening applies in every night mode, including Halloween.
            RenderSettings.ambientLight *= 0.847f;

            RenderSettings.fogDensity *= 1.5f;
            RenderSettings.fogStartDistance *= 0.967f;
            RenderSettings.fogEndDistance *= 0.95f;

            // Optimise shadows to avoid glitches
            Camera cam = Camera.main;
            // Switches the main camera to deferred lighting, with shadow support, in place of
            // forward rendering.
            cam.renderingPath = RenderingPath.DeferredLighting; // replace forwards rendering with shadow support
            FixShadows(cam);
            ApplySkybox();
        }


        private void FixShadows(Camera cam)
        {
            // The shadow distance is saved before it is changed, so OnFrameworkDestroyed can put
            // it back.
            _originalShadowDist = QualitySettings.shadowDistance;
            // The shadow distance takes the far plane value from before it is moved to 275.
            QualitySettings.shadowDistance = cam.farClipPlane; // move shadow distance to clip plane
            cam.farClipPlane = 275f; // move far plane closer to fix parallax glitch
        }

        private void ApplySkybox()
        {
            // A Halloween battle uses its own sky only when that bundle is present, and otherwise
            // falls through to the night sky.
            if (LobbyClientUnity.isHalloweenBattle && AssetBundleContainer.HasBundle("halloween_uniform_sky"))
            {
                RenderSettings.skybox = AssetBundleContainer.LoadMaterial("halloween_uniform_sky");
                return;
            }

            // Apply night skybox
            RenderSettings.skybox = AssetBundleContainer.LoadMaterial("night_skybox");
            // Old replays use the mothership skybox in place of the night sky when it is set.
            if (_oldNightMode && mothershipSkybox != null)
            {
                RenderSettings.skybox = mothershipSkybox;
            }
        }
    }
}
