/*
 * A pooled point light whose look comes from an init function and a per-tick update function
 * supplied by the caller. Enabling it registers it with the tick loop and raises the shared
 * active-light count. Disabling undoes both and, once a pool is set, resets the light and hands
 * the object back to that pool. StartLight must run before the object is enabled, so that the
 * first tick sees the new update function.
 */
using System;

using UnityEngine;

using Framework.Tick;

namespace CustomClasses
{
    class BlinkingLightBehaviour : MonoBehaviour, ITickable, IDeParentBeforeMachineObjectDestroy
    {
        private GameObjectPool _myPool;
        private int _myPoolId = -1;
        private bool _recycleOnDeactivate = true;
        public new Transform transformCache { get; private set; }

        [NonSerialized]
        public Light light;
        private float _lifeTime;
        private BlinkLightUpdate _updateFunction;

        void Awake()
        {
            light = gameObject.AddComponent<Light>();
            transformCache = transform;
            ResetLight();
        }

        void ResetLight()
        {
            light.enabled = true;
            // A range of zero lights nothing, so a recycled light stays dark until init or update
            // gives it a range.
            light.range = 0f;
            light.intensity = 1f;
            light.color = Color.white;
            light.type = LightType.Point;
            light.shadows = LightShadows.None;
            light.shadowBias = 0.02f;
            _lifeTime = 0;
            _updateFunction = null;
        }

        internal void StartLight(BlinkLightInit init, BlinkLightUpdate update)
        {
            ResetLight();
            if (transformCache.parent != null)
            {
                // Detached so that the position set after this call is in world space, whatever
                // the earlier parent was.
                transformCache.SetParent(null);
            }
            try
            {
                if (init != null)
                    init(light);
            }
            catch (NotImplementedException e)
            {
                // A faulty init is logged, but the light still starts with the defaults from
                // ResetLight.
                Utility.Console.LogError("Init function on a light was not implemented properly.");
                Utility.Console.LogError(e);
            }
            catch (Exception e)
            {
                Utility.Console.LogError(e);
            }

            _updateFunction = update;
        }

        void OnEnable()
        {
            BlinkingLights.ActiveLightCount++;
            TickBehaviour.Instance.Add(this);
        }

        void OnDisable()
        {
            BlinkingLights.ActiveLightCount--;
            TickBehaviour.Instance.Remove(this);

            // Until SetPool has been called, disabling only deactivates the object and does not
            // recycle it.
            if (_myPool != null && _recycleOnDeactivate)
            {
                ResetLight();
                _myPool.Recycle(gameObject, _myPoolId);
            }
        }

        internal void SetPool(GameObjectPool pool, int id)
        {
            _myPool = pool;
            _myPoolId = id;
        }

        public void Tick(float deltaSec)
        {
            // With zero elapsed time, neither the lifetime nor the update function advances.
            if (deltaSec == 0)
                return;

            _lifeTime += deltaSec;
            try
            {
                if (_updateFunction != null)
                    _updateFunction(light, _lifeTime, deltaSec);
            }
            catch (Exception e)
            {
                // Deactivating runs OnDisable, which sends a pooled light back to its pool.
                gameObject.SetActive(false);
                Utility.Console.LogError(new Exception("Error while updating blinking light", e));
            }
        }
    }
}
