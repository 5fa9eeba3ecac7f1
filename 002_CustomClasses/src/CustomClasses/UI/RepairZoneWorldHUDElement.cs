/*
 * World-space marker for one repair zone: it shrinks with camera distance each frame and, on a
 * slower periodic tick, switches between a ready look and a greyed cooldown look with a countdown.
 * Initialize must run first, because both ticks read the manager, camera helper, zone id and the
 * cached transform and scale it stores. Visual changes go through SetState, which only acts when
 * the state changes, while the countdown text is rewritten on every periodic tick.
 */
using CustomClasses.Simulation;
using Simulation;
using UnityEngine;
using UnityEngine.UI;

namespace CustomClasses.UI
{
    class RepairZoneWorldHUDElement : MonoBehaviour
    {
        private const int REPAIR_ZONE_STATE_READY = 1;
        private const int REPAIR_ZONE_STATE_ON_COOLDOWN = 3;
        private const string STATE_UI_TEXT_READY = "READY";
        private const string STATE_UI_TEXT_ON_COOLDOWN = "";

        [SerializeField]
        private Text _timer = null;
        [SerializeField]
        private Graphic[] _stateChangeGraphics = null;

        /// <summary>
        /// Starts at -1, matching neither state, so the first SetState call always applies its
        /// look.
        /// </summary>
        private int _previousState = -1;
        private Color _originalGraphicColor;
        private Color _originalTimerColor;
        private Vector3 _timerOriginalScale;
        private RepairZoneManager _repairZoneManager;
        private CameraHelper _cameraHelper;
        private int _zoneId;
        private Vector3 _zonePosition;
        private Vector3 _initialScale;
        private Transform T;

        public void Initialize(RepairZoneManager repairZoneManager, CameraHelper cameraHelper, int zoneId, Vector3 zonePos)
        {
            this._repairZoneManager = repairZoneManager;
            this._cameraHelper = cameraHelper;
            this._zoneId = zoneId;
            this._zonePosition = zonePos; 
            this.T = this.gameObject.transform;
            this._initialScale = T.localScale;
            // Only the first graphic's color is kept, and it is restored to all of them on ready;
            // the array must hold at least one entry.
            this._originalGraphicColor = _stateChangeGraphics[0].color;
            this._originalTimerColor = this._timer.color;
            this._timerOriginalScale = this._timer.rectTransform.localScale;
        }

        public void OnTick(float deltaSec)
        {
            float distance = this._cameraHelper.GetDistanceFromPoint(this._zonePosition, useXZOnly: true, m_height: 4f);
            
            // With the distance reduced by 30: at 30 units the scale is 1, at 280 it is 1 -
            // 250/500 * 0.5 = 0.75, and from 1030 on it stays at the 0.5 floor; anything under 30
            // clamps to 1.
            float minScale = 0.5f;
            float maxScale = 1f;
            float closeDistance = 30f;
            float farDistance = 500f; // closer to 500m away, the scale should be at its lowest

            // Calculate final distance, deduct the close distance to calculate how large the lerp should be
            distance = distance - closeDistance;
            // Decide final scale based on distance / far distance, found bounds of min and max to clamp it around.
            float scale = Mathf.Clamp(1f - distance / farDistance * minScale, minScale, maxScale);

            // Scales from the size captured in Initialize, not the current one, so the factor
            // never compounds between frames.
            this.T.localScale = _initialScale * scale;
        }

        public void OnPeriodicTick()
        {
            double cooldownExpireTime = this._repairZoneManager.GetCooldownExpireTime(this._zoneId);
            // Seconds left until the zone's cooldown ends, measured against network time.
            float time = (float)(cooldownExpireTime - NetworkTime.Time);

            if (time > 0.1f) // instead of using 0f, i use this because time tends to not reach 0f in a WaitFor...() result. weird
            {
                // SetState runs first because entering cooldown blanks the timer text; the
                // countdown written after it then survives.
                this.SetState(REPAIR_ZONE_STATE_ON_COOLDOWN);
                this._timer.text = GuiUtilities.FormatTime(time);
            }
            else
            {
                this.SetState(REPAIR_ZONE_STATE_READY);
            }
        }

        private void SetColor(Color color)
        {
            foreach (var child in this._stateChangeGraphics)
            {
                child.color = color;
            }
        }

        private void SetState(int state)
        {
            if (this._previousState == state)
                return;

            switch (state)
            {
                case REPAIR_ZONE_STATE_READY:
                    this.SetColor(this._originalGraphicColor);
                    this._timer.text = STATE_UI_TEXT_READY;
                    this._timer.rectTransform.localScale = _initialScale * 0.75f;
                    break;
                case REPAIR_ZONE_STATE_ON_COOLDOWN:
                    Color color = Color.gray;
                    color.a = 0.667f;
                    this.SetColor(color);
                    this._timer.text = STATE_UI_TEXT_ON_COOLDOWN;
                    this._timer.rectTransform.localScale = _initialScale * 0.75f;
                    break;
            }

            this._previousState = state;
        }
    }
}
