/*
 * Shows a centred row of status effect icons above one player's HUD widget. The status effect
 * controller's show event adds or refreshes an icon, keyed by effect id, but only for the owner id
 * set by SetOwner. OnTick expires icons whose end time has passed, applies the given alpha,
 * returns expired sprites to a pool and re-lays out the row when it changed, lifting the friendly
 * indicator while any icon shows. A machine-killed event for the owner clears every icon at once.
 * Initialize must run before any event or tick reaches this component.
 */
using System.Collections.Generic;
using Svelto.DataStructures;
using UnityEngine;

namespace CustomClasses
{
    class HUDPlayerIDStatusEffect : MonoBehaviour
    {
        HUDPlayerIDWidget _widget;
        UISprite _templateSprite;
        UIPanel _friendlyIndicator;

        /// <summary>
        /// Hidden sprites kept for reuse; GetSprite pops from here before cloning the template.
        /// </summary>
        readonly Stack<UISprite> _spritePool = new Stack<UISprite>();

        private Vector3 _friendlyIndicatorOriginalPosition;
        /// <summary>
        /// Active icons keyed by status effect id, so a repeated effect updates its icon instead of
        /// adding a second one.
        /// </summary>
        readonly Dictionary<int, Data> _activeSpriteDict = new Dictionary<int, Data>();

        /// <summary>
        /// Ids are collected while enumerating the dictionary and removed afterwards, since
        /// removing entries during enumeration would throw.
        /// </summary>
        readonly FasterList<int> _spritesScheduledForRemoval = new FasterList<int>();
        private const float ELEMENT_WIDTH = 20f;

        /// <summary>
        /// Set whenever icons are added or removed; OnTick recomputes positions only then.
        /// </summary>
        private bool _positionsDirty;

        class Data
        {
            public float expireTime;
            public UISprite sprite;

            public Data(float expireTime, UISprite sprite)
            {
                this.expireTime = expireTime;
                this.sprite = sprite;
            }
        }

        private Vector3 _basePosition;
        CustomClasses.UI.StatusEffectHudController _statusEffectHudController;
        LivePlayersContainer _livePlayersContainer;
        /// <summary>
        /// Starts at -1 until SetOwner is called, so until then only events carrying -1 as player
        /// id are handled.
        /// </summary>
        int _ownerId = -1;

        internal void Initialize(HUDPlayerIDWidget widget, UISprite templateSprite, UIPanel friendlyIndicator, CustomClasses.UI.StatusEffectHudController statusEffectHudController, LivePlayersContainer livePlayersContainer, DestructionReporter destructionReporter)
        {
            _widget = widget;
            _templateSprite = templateSprite;
            _friendlyIndicator = friendlyIndicator;
            _friendlyIndicatorOriginalPosition = _friendlyIndicator.transform.localPosition;
            _statusEffectHudController = statusEffectHudController;
            _livePlayersContainer = livePlayersContainer;

            // Row origin is the template's local position with x zeroed and y raised by 50, so
            // icons centre horizontally above the template.
            _basePosition = _templateSprite.transform.localPosition;
            _basePosition.x = 0;
            _basePosition.y += 50;
            
            _statusEffectHudController.OnShowRemotePlayerStatusEffectEvent += OnShowStatusEffect;
            destructionReporter.OnMachineKilled += OnMachineDestroyed;
        }

        void OnMachineDestroyed(int playerId, int shooterId)
        {
            if (_ownerId != playerId)
            {
                return;
            }
            
            var queued = false;
            // Every active icon is queued and removed right away instead of waiting for the next
            // tick.
            foreach (var kvp in _activeSpriteDict)
            {
                queued = true;
                _spritesScheduledForRemoval.Add(kvp.Key);
            }

            if (queued)
            {
                RemoveScheduledSprites();
            }
        }

        internal void SetOwner(int ownerId)
        {
            _ownerId = ownerId;
        }

        void OnShowStatusEffect(int playerId, int statusEffectId, string iconName, Color iconColor, float effectEndTime)
        {
            if (playerId != _ownerId)
            {
                return;
            }
            
            ShowEffect(statusEffectId, iconName, effectEndTime, iconColor);
        }

        /// <summary>
        /// Expired icons are queued during the loop and removed after it; the rest get the given
        /// alpha, then positions are recomputed if anything changed.
        /// </summary>
        internal void OnTick(float deltaSec, float alpha)
        {
            foreach (var kvp in _activeSpriteDict)
            {
                var id = kvp.Key;
                var data = kvp.Value;
                var expireTime = data.expireTime;
                var sprite = data.sprite;
                // An icon stays while its end time is at or after the current network time.
                if (expireTime < global::Simulation.NetworkTime.FloatTime)
                {
                    _spritesScheduledForRemoval.Add(id);
                    continue;
                }
                
                sprite.alpha = alpha;
            }
            
            RemoveScheduledSprites();
            if (_positionsDirty)
            {
                _positionsDirty = false;
                UpdatePositions();
            }
        }

        void RemoveScheduledSprites()
        {
            var scheduledToBeRemoved = _spritesScheduledForRemoval.Count;
            if (scheduledToBeRemoved > 0)
            {
                for (var i = 0; i < scheduledToBeRemoved; i++)
                {
                    var id = _spritesScheduledForRemoval[i];
                    if (_activeSpriteDict.TryGetValue(id, out var data))
                    {
                        RecycleSprite(data.sprite);
                        data.sprite = null;
                    }

                    // Remove on an id already gone simply returns false, and the row is still
                    // marked for relayout.
                    _activeSpriteDict.Remove(_spritesScheduledForRemoval[i]);
                    _positionsDirty = true;
                }

                _spritesScheduledForRemoval.Clear();
            }
        }

        void UpdatePositions()
        {
            var index = _activeSpriteDict.Count;
            if (index > 0)
            {
                var localI = 0;
                foreach (var kvp in _activeSpriteDict)
                {
                    var data = kvp.Value;
                    // With three icons, index is 3 and offsets are 20*i - 20*2*0.5, giving -20, 0
                    // and 20 around the base; left-to-right order follows dictionary enumeration.
                    data.sprite.cachedTransform.localPosition = _basePosition + new Vector3(ELEMENT_WIDTH * localI - ELEMENT_WIDTH * (index - 1) * 0.5f, 0f, 0f);
                    localI++;
                }

                // The friendly indicator moves up one element width while any icon is shown and
                // returns to its original spot when none are.
                _friendlyIndicator.transform.localPosition = _friendlyIndicatorOriginalPosition + Vector3.up * ELEMENT_WIDTH;
            }
            else
            {
                _friendlyIndicator.transform.localPosition = _friendlyIndicatorOriginalPosition;
            }
        }

        void ShowEffect(int effectId, string iconName, float expirationTime, Color color)
        {
            // A known effect only refreshes end time, icon and colour in place; its slot is
            // unchanged, so no relayout is flagged.
            if (_activeSpriteDict.TryGetValue(effectId, out var data))
            {
                data.expireTime = expirationTime;
                data.sprite.spriteName = iconName;
                data.sprite.color = color;
                return;
            }

            var spriteClone = GetSprite();
            spriteClone.gameObject.SetActive(true);
            spriteClone.spriteName = iconName;
            spriteClone.color = color;
            _activeSpriteDict[effectId] = new Data(expirationTime, spriteClone);
            _positionsDirty = true;
        }


        void RecycleSprite(UISprite sprite)
        {
            // Pooled sprites are deactivated; ShowEffect turns them back on when reused.
            _spritePool.Push(sprite);
            sprite.cachedGameObject.SetActive(false);
        }

        UISprite GetSprite()
        {
            return _spritePool.Count > 0 ? _spritePool.Pop() : CreateSprite();
        }

        UISprite CreateSprite()
        {
            // Each clone is parented to the widget at the base position, scaled 1.25 times the
            // template, given the status effects atlas, and left inactive until ShowEffect
            // activates it.
            var spriteClone = Instantiate(_templateSprite.gameObject) as GameObject;
            var t = spriteClone.transform;
            spriteClone.SetActive(true);
            t.SetParent(_widget.transform);
            t.localPosition = _basePosition;
            t.localScale = _templateSprite.transform.localScale * 1.25f;
            t.localRotation = _templateSprite.transform.localRotation;
            var sprite = spriteClone.GetComponent<UISprite>();
            sprite.atlas = AssetBundleContainer.LoadMonoBehaviour<UIAtlas>("StatusEffectsAtlas");
            spriteClone.SetActive(false);
            return sprite;
        }
    }
}
