/*
 * Owns the pool of blinking-light objects and offers static StartLight calls that take one from
 * the pool, configure it and place it. The pool is preallocated when the framework initializes,
 * and the same name and id are used for preallocating, reusing and recycling. The static calls
 * rely on the instance stored at that point, which destruction clears.
 */
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;

namespace CustomClasses
{
    class BlinkingLights : IWaitForFrameworkInitialization, IWaitForFrameworkDestruction
    {
        public static int ActiveLightCount = 0;

        [Inject(true)]
        internal GameObjectPool pool { private get; set; }
        [Inject(true)]
        internal CameraHelper camHelper { private get; set; }

        private static readonly string ObjName = "BlinkLight";

        static BlinkingLights _Inst;

        ComponentCache _cache;

        int _lightNum = 0;

        public void OnFrameworkInitialized()
        {
            ActiveLightCount = 0;
            _Inst            = this;
            _cache           = new ComponentCache(ComponentCacheType.GetComponent);
            int prealloc = 5;
            if (Config.Current.Graphics.Lighting.ValidateQuality())
            {
                prealloc = 12;
            }
            pool.Preallocate(ObjName, 2093, prealloc, InitializePooledGameObject);
        }

        void InitializePooledGameObject(GameObject go)
        {
            // Names follow a running counter: BlinkLight_0, BlinkLight_1 and so on.
            go.name = string.Format("{0}_{1}", ObjName, _lightNum++);
            go.AddComponent<BlinkingLightBehaviour>();
            var blinkL = _cache.Get<BlinkingLightBehaviour>(go);
            // Runs before SetPool, so any OnDisable this triggers finds no pool and does not
            // recycle the object while it is still being set up.
            go.SetActive(false);
            blinkL.SetPool(pool, 2093);
        }

        BlinkingLightBehaviour Internal_StartLight(Vector3 position, BlinkLightUpdate updateFunc, BlinkLightInit initFunc)
        {
            var go = pool.Use(ObjName, 2093, null, InitializePooledGameObject);
            var bL = _cache.Get<BlinkingLightBehaviour>(go);
            // The light is configured and placed before activation, so OnEnable registers a light
            // that already has its update function and position.
            bL.StartLight(initFunc, updateFunc);
            bL.transformCache.position = position;
            go.SetActive(true);
            return bL;
        }

        public static BlinkingLightBehaviour StartLight(Vector3 position, BlinkLightUpdate updateFunc, BlinkLightInit initFunc = null)
        {
            return _Inst.Internal_StartLight(position, updateFunc, initFunc);
        }

        public static bool StartLight(Vector3 position, BlinkLightUpdate updateFunc, float maxSpawnDistance, out BlinkingLightBehaviour bLight, BlinkLightInit initFunc = null)
        {
            // A maxSpawnDistance of zero or less skips the camera check. Otherwise, with a limit
            // of 50 and a camera distance of 80, no light is taken, bLight is null and the call
            // returns false.
            if (maxSpawnDistance > 0 && _Inst.camHelper.GetDistanceFromPoint(position, true, 4f) > maxSpawnDistance)
            {
                bLight = null;
                return false;
            }

            bLight = StartLight(position, updateFunc, initFunc);
            return true;
        }

        public void OnFrameworkDestroyed()
        {
            _Inst = null;
        }
    }
}
