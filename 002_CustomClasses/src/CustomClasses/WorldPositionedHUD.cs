/*
 * Keeps a UI element pinned to a world point, which is followedTransform's position plus offset,
 * by projecting that point through the main camera in every LateUpdate. The layer's NGUI camera
 * decides whether the point is close enough to the screen; when it is not, all child objects are
 * deactivated. Subclasses hook OnCalculateViewport, which receives that camera's viewport point
 * each frame before positioning.
 */
using UnityEngine;

namespace CustomClasses
{
    // This is the base of WorldPositionedHUDFading
    internal class WorldPositionedHUD : MonoBehaviour
    {
        public Transform followedTransform;

        public Vector3 offset;

        public Vector3 finalOffset2D = Vector3.zero;

        private bool _visible = true;

        private Transform[] _children;

        private RectTransform _rectTransform;

        private Camera _cam;

        private Camera _viewportCam;

        private bool _isWorldSpace;

        protected virtual void Start()
        {
            this._cam = Camera.main;
            this._viewportCam = NGUITools.FindCameraForLayer(base.gameObject.layer);
            // A parent Canvas is required, and its render mode picks how the position is applied.
            Canvas customCanvas = base.GetComponentInParent<Canvas>();
            this._isWorldSpace = (customCanvas.renderMode == RenderMode.WorldSpace);
            this._children = base.GetComponentsInChildren<Transform>();
            this._rectTransform = base.GetComponent<RectTransform>();
        }

        protected virtual void LateUpdate()
        {
            Vector3 worldPos = offset;
            if (followedTransform != null)
                worldPos += followedTransform.position;
            
            Vector3 viewport = _cam.WorldToViewportPoint(worldPos);
            // The main camera's result is reused when both cameras are the same.
            Vector3 viewportCamViewport = (_cam == _viewportCam) ? viewport : _viewportCam.WorldToViewportPoint(worldPos);
            
            OnCalculateViewport(viewportCamViewport);

            // Allows a 25% margin past each screen edge and requires the point not to be behind
            // the camera; e.g. an x of 1.2 stays shown while 1.3 hides the children.
            if (viewportCamViewport.x > -0.25f && viewportCamViewport.x < 1.25f && viewportCamViewport.y > -0.25f && viewportCamViewport.y < 1.25f && viewportCamViewport.z >= 0f)
            {
                if (_isWorldSpace)
                {
                    viewport.z = 0;
                    // Viewport fractions become pixels here; e.g. 0.5 on a 1920-wide screen gives
                    // 960, and finalOffset2D is added after that.
                    viewport.x *= Screen.width;
                    viewport.y *= Screen.height;
                    viewport += finalOffset2D;
                    _rectTransform.localPosition = viewport;
                }
                else
                {
                    Vector3 screenPos = GetScreenpointPosition(worldPos);
                    screenPos.z = 0;
                    _rectTransform.position = screenPos;
                }

                SetChildrenActive(true);
            }
            else
            {
                SetChildrenActive(false);
            }
        }

        protected virtual void OnCalculateViewport(Vector3 viewport)
        {
        }

        public Vector2 GetScreenpointPosition(Vector3 worldPos)
        {
            return _cam.WorldToScreenPoint(worldPos) + finalOffset2D;
        }

        protected virtual void SetChildrenActive(bool value)
        {
            // Skipping repeated values avoids calling SetActive on every child each frame.
            if (this._visible == value)
            {
                return;
            }
            this._visible = value;
            foreach (Transform transform in this._children)
            {
                // GetComponentsInChildren includes this object's own transform. Skipping it keeps
                // this object, and so LateUpdate, running, so the children can be shown again.
                if (!(transform == base.transform))
                {
                    transform.gameObject.SetActive(value);
                }
            }
        }
    }
}
