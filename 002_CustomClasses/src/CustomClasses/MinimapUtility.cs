/*
 * Shows a yellow aim marker on the minimap. UpdateAimedPosition creates the sprite on first use
 * and records a pending position. Tick applies a pending position at most once every 0.1 s and
 * keeps the marker visible only shortly after the last move.
 */
using UnityEngine;

namespace CustomClasses
{
    class MinimapUtility
    {
    }

    class MinimapAimIndicator : Framework.Tick.ITickable
    {
        UISprite _sprite;
        private Vector3 _aimedWorldPos;

        private float _nextUpdate = 0f;
        private bool _nextUpdateScheduled;

        [Svelto.IoC.Inject(true)]
        MinimapPresenter minimapPresenter { get; set; }


        void Initialize()
        {
            _sprite = minimapPresenter.View.CreateSprite("AimIndicator");
            _sprite.spriteName = "GUI_MinimapTarget";
            _sprite.transform.localScale *= 1.8f;
            _sprite.color = Color.yellow;
            _sprite.cachedGameObject.SetActive(false);
        }

        internal void UpdateAimedPosition(Vector3 worldPosition)
        {
            if (_sprite == null)
            {
                // Sprite creation waits until the first aimed position, so the presenter must be
                // injected by then.
                Initialize();
            }
            _nextUpdateScheduled = true;
            _aimedWorldPos = worldPosition;
        }
        
        public void Tick(float deltaSec)
        {
            if (_sprite != null)
            {
                // _nextUpdate is last move time plus 0.1, so the marker stays visible until about
                // 0.6 s after the last move.
                _sprite.cachedGameObject.SetActive(_nextUpdate + 0.5f > TimeC.timeSinceLevelLoad);
                // A pending position waits until _nextUpdate has passed, limiting moves to one per
                // 0.1 s.
                if (_nextUpdateScheduled && _nextUpdate < TimeC.timeSinceLevelLoad)
                {
                    var normalized = minimapPresenter.WorldToNormalized(_aimedWorldPos);
                    minimapPresenter.View.SetPositionOnMap(_sprite, normalized);
                    _nextUpdate = TimeC.timeSinceLevelLoad + 0.1f;
                    _nextUpdateScheduled = false;
                }
            }
        }
    }
}
