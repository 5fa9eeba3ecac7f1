/*
 * Rotates advert textures across two splash-screen materials loaded from an asset bundle. On
 * injection it creates a controller whose callbacks add textures to a shared list and turn cycling
 * on once loading finishes, and it seeds that list with the materials' own textures. LateTick
 * waits out a short delay, then every 30 seconds advances a round-robin index and applies that
 * texture to both materials. A world switch stops cycling, and framework destruction shuts the
 * controller down and puts the original textures back.
 */
using Framework.Tick;
using Svelto.Context;
using Svelto.IoC;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CustomClasses.Mothership
{
    public class GarageAdvertScreen : IInitialize, ILateTickable, IWaitForFrameworkDestruction
    {
        [Inject(true)]
        internal WorldSwitching worldSwitching { private get; set; }
        
        private readonly static string MATERIAL_PATH_A = "ConsoleSplashScreenA";
        private readonly static string MATERIAL_PATH_B = "ConsoleSplashScreenB";
        private readonly static string TEX_PROPERTY = "_MainTex";

        private const float CHANGE_INTERVAL = 30f;

        private Material material1;
        private Material material2;

        private int _lastIndex = -1;
        private int _num;
        private List<Texture2D> _textures = new List<Texture2D>();
        /// <summary>
        /// Start delay in seconds, counted down by deltaSec before the first change is allowed.
        /// </summary>
        private float _startTime = 0.25f;
        /// <summary>
        /// Starts at zero, so the first change happens on the first tick after the delay.
        /// </summary>
        private float _nextChangeTime;
        private int _textureCount = 0;
        private bool enabled;

        private GarageAdvertScreenController _controller;

        private static Texture2D _OriginalTexture1;
        private static Texture2D _OriginalTexture2;

        private static bool _FirstStart = true;

        public void OnDependenciesInjected()
        {
            _controller = new GarageAdvertScreenController(OnTextureLoaded, OnTextureLoadingFinished);
            _controller.Initialize();

            material1 = AssetBundleContainer.bundles["DropShipPrefab"].Load(MATERIAL_PATH_A) as Material;
            material2 = AssetBundleContainer.bundles["DropShipPrefab"].Load(MATERIAL_PATH_B) as Material;
            // The static capture runs only for the first instance, so every later instance
            // restores the same pair.
            if (_FirstStart)
            {
                _OriginalTexture1 = (Texture2D)material1.GetTexture(TEX_PROPERTY);
                _OriginalTexture2 = (Texture2D)material2.GetTexture(TEX_PROPERTY);
                _FirstStart = false;
            }

            // The originals become list entries 0 and 1, so they rotate along with downloaded
            // adverts.
            OnTextureLoaded(_OriginalTexture1);
            OnTextureLoaded(_OriginalTexture2);

            worldSwitching.OnWorldSwitchStarting += Disable;
        }

        private void Disable()
        {
            enabled = false;

            // Unsubscribing here means the handler runs once for this subscription.
            worldSwitching.OnWorldSwitchStarting -= Disable;
        }

        private void OnTextureLoaded(Texture2D t2d)
        {
            _textures.Add(t2d);
            _textureCount++;

            // Sets a random starting point; GetImageIndex increments before returning, so with 3
            // textures and _num 2 the first image shown is index 0.
            _num = UnityEngine.Random.Range(0, _textureCount);
        }

        private void OnTextureLoadingFinished()
        {
            enabled = true;
        }

        public void LateTick(float deltaSec)
        {
            if (!enabled)
                return;

            if (_textureCount <= 0)
                return;

            if (_startTime > 0)
            {
                _startTime -= deltaSec;
                return;
            }

            if (_nextChangeTime < TimeC.timeSinceLevelLoad)
            {
                _nextChangeTime = TimeC.timeSinceLevelLoad + CHANGE_INTERVAL;
                _lastIndex = GetImageIndex();
                SetTextureIndex(_lastIndex);
            }
        }

        public void SetTextureIndex(int idx)
        {
            material1.SetTexture(TEX_PROPERTY, _textures[idx]);
            material2.SetTexture(TEX_PROPERTY, _textures[idx]);
        }

        public int GetImageIndex()
        {
            // A single texture has nothing to rotate to.
            if (_textureCount == 1)
                return 0;

            // Wraps past the last index, for example count 3 and _num 2 gives 3, which resets to
            // 0.
            _num++;
            if (_num > (_textureCount - 1))                  //array starts at 0
                _num = 0;

            return _num;
        }

        ~GarageAdvertScreen()
        {
        }

        public void OnFrameworkDestroyed()
        {
            // Stops the controller first, so no further texture callbacks add to the list after it
            // is cleared.
            _controller.Deinitialize();
            _textures.Clear();
            material1.SetTexture(TEX_PROPERTY, _OriginalTexture1);
            material2.SetTexture(TEX_PROPERTY, _OriginalTexture2);
        }
    }
}
