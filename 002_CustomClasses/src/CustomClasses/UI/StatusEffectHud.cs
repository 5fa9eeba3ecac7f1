/*
 * Lays out a centered row of status-effect elements keyed by effect id, reusing hidden elements
 * from a pool. Show creates or refreshes an element at once, while Hide only queues the id. OnTick
 * first recycles queued elements and re-centers the row. It then advances each element's fade and,
 * at most every 0.08 seconds of level time, its timer. Elements that finish fading out queue
 * themselves through Hide, so they leave on the following tick.
 */
using System;
using System.Collections.Generic;
using CustomClasses.Utils;

using Framework.Tick;
using UnityEngine;

using Svelto.DataStructures;
using Svelto.IoC;

namespace CustomClasses.UI
{
    class StatusEffectHud : MonoBehaviour
    {
        [SerializeField] private StatusEffectHudElement _template;
        [SerializeField] private float _elementWidth = 140f;

        readonly Dictionary<int, StatusEffectHudElement> _activeElements = new Dictionary<int, StatusEffectHudElement>();
        readonly Stack<StatusEffectHudElement> _elementPool = new Stack<StatusEffectHudElement>();
        /// <summary>
        /// Ids waiting for removal; they are kept apart because removing entries while
        /// _activeElements is being enumerated would invalidate its enumerator.
        /// </summary>
        readonly FasterList<int> _elementIdsToRemove = new FasterList<int>();
        private RectTransform _templateRect;
        private float _nextUpdateTime = 0f;

        [Inject]
        IGameObjectFactory gameObjectFactory { get; set; }

        void Awake()
        {
            _templateRect = _template.GetComponent<RectTransform>();
            // Hides the template so only its clones appear; Show activates each element it uses.
            _template.gameObject.SetActive(false);
        }

        internal IEnumerable<int> GetActiveEffectIds()
        {
            // Returns the live key view, so a caller enumerating it must not call Show or OnTick
            // meanwhile, as both can change the dictionary.
            return _activeElements.Keys;
        }

        void UpdateElementPositions()
        {
            int i = 0;
            int elementsCount = _activeElements.Count;
            foreach (var kvp in _activeElements)
            {
                RectTransform elementRect = kvp.Value.GetComponent<RectTransform>();
                // Centers the row on the template position: with three elements at the default
                // width of 140 the x offsets are -140, 0 and 140, assigned in dictionary
                // enumeration order.
                elementRect.localPosition = _templateRect.localPosition + new Vector3(_elementWidth * i - _elementWidth * (elementsCount - 1) * 0.5f, 0f, 0f);

                i++;
            }
        }

        StatusEffectHudElement GetFreeElement()
        {
            if(_elementPool.Count > 0)
            {
                // Pooled elements were already initialized when first built, so they are returned
                // as they are.
                return _elementPool.Pop();
            }

            var newElementGameObject = gameObjectFactory.Build(_template.gameObject);
            newElementGameObject.transform.SetParent(_template.transform.parent);
            newElementGameObject.transform.localPosition = _template.transform.localPosition;

            StatusEffectHudElement newElement = newElementGameObject.GetComponent<StatusEffectHudElement>();
            newElement.Initialize(this);

            return newElement;
        }

        void RecycleElement(StatusEffectHudElement element)
        {
            element.OnRecycled();
            element.gameObject.SetActive(false);
            _elementPool.Push(element);
        }

        public void OnTick(float deltaSec)
        {
            if (_elementIdsToRemove.Count > 0)
            {
                foreach (var id in _elementIdsToRemove)
                {
                    // An id queued twice, or never shown, finds no entry and is skipped.
                    if (_activeElements.TryGetValue(id, out StatusEffectHudElement element))
                    {
                        RecycleElement(element);
                        _activeElements.Remove(id);
                    }
                }

                UpdateElementPositions();
                _elementIdsToRemove.Clear();
            }

            if (_activeElements.Count > 0)
            {
                // Timer text and fill update only when the throttle time has passed; fades still
                // advance every tick, using unscaled delta time.
                bool timerShouldUpdate = _nextUpdateTime < TimeC.timeSinceLevelLoad;

                foreach (var kvp in _activeElements)
                {
                    int id = kvp.Key;
                    StatusEffectHudElement element = kvp.Value;

                    if (timerShouldUpdate)
                        element.OnTimerTick();

                    element.FadeUpdate(TimeC.unscaledDeltaTime, out bool needsRemoval);
                    if (needsRemoval)
                    {
                        // Only queues the id, because the dictionary is being enumerated here; the
                        // element is recycled on the next tick.
                        Hide(id);
                    }
                }

                if (timerShouldUpdate)
                    _nextUpdateTime = TimeC.timeSinceLevelLoad + 0.08f;
            }
        }

        public void Show(int id, Sprite icon, Color iconColor, Color fillColor, string name, float effectDuration, float effectEndTime, TimeType timeType)
        {
            StatusEffectHudElement element;
            // Showing an id again cancels a removal still queued for it, so a refreshed effect is
            // not recycled on the next tick.
            for (int i = _elementIdsToRemove.Count - 1; i >= 0; i--)
            {
                if (_elementIdsToRemove[i] == id)
                    _elementIdsToRemove.RemoveAt(i);
            }
            if (!_activeElements.TryGetValue(id, out element))
            {
                element = GetFreeElement();
                element.gameObject.SetActive(true);

                _activeElements[id] = element;
                UpdateElementPositions();
            }

            element.gameObject.name = FastConcatUtility.FastConcat("Element_", id.ToString());

            try
            {
                // Elements shown through here are always marked to end when the player is
                // destroyed; an exception while updating is logged and the element stays active.
                element.ShowOrUpdate(icon, iconColor, fillColor, name, effectDuration, effectEndTime, endsOnPlayerDestroyed: true, timeType);
            }
            catch (Exception exception)
            {
                Utility.Console.LogError(exception);
            }
        }

        public void HideOnDeath(int id)
        {
            if (_activeElements.TryGetValue(id, out StatusEffectHudElement element))
            {
                // Starts the fade-out only; OnTick removes the element once its fade reports that
                // it is done.
                if (element.EndsOnPlayerDestruction)
                    element.SetState(StatusEffectHudElementState.FadingOut);
            }
        }

        public void Hide(int id)
        {
            _elementIdsToRemove.Add(id);
        }
    }
}
