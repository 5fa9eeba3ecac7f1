/*
 * Shows a frame cube over the cell under the cursor while paint mode is on. Paint mode changes
 * show or hide the cube. Raycast updates keep the last hit cell and, when active, move the cube
 * there or hide it when nothing is hit.
 */
using Mothership;
using Svelto.IoC;
using UnityEngine;


namespace CustomClasses.Mothership
{
    class PaintModeGhostCube : IInitialize
    {
        [Inject(true)]
        IGameObjectFactory goFactory { get; set; }
        [Inject(true)]
        PaintMode paintMode { get; set; }
        [Inject(true)]
        CubeRaycastInfo raycastInfo { get; set; }

        GameObject _cubeInstance;

        bool _isActive;
        bool _hasHit;
        Byte3 _hitPos;

        public void OnDependenciesInjected()
        {
            paintMode.OnModeChanged += OnPaintModeChanged;
            raycastInfo.OnInfoUpdated += OnRaycastInfoUpdated;
        }

        void OnRaycastInfoUpdated()
        {
            _hasHit = raycastInfo.hitCube != null;
            if (_hasHit)
            {
                // On a miss the last hit position is kept, but the cube is hidden.
                _hitPos = raycastInfo.hitCellPosition;
            }

            if (_isActive && _cubeInstance != null)
            {
                if (_hasHit)
                {
                    var data = MachineScale.Scales[TargetType.Player];

                    _cubeInstance.gameObject.SetActive(true);
                    // Grid cell scaled by levelScale, plus halfCell on every axis so the frame
                    // sits at the cell's center.
                    _cubeInstance.transform.position = new Vector3(_hitPos.x, _hitPos.y, _hitPos.z) * data.levelScale + UnityEngine.Vector3.one * data.halfCell;
                }
                else
                {
                    _cubeInstance.gameObject.SetActive(false);
                }
            }
        }

        void OnPaintModeChanged(bool isPaintMode)
        {
            _isActive = isPaintMode;

            // Built lazily on the first mode change and reused after that.
            if (_cubeInstance == null)
            {
                _cubeInstance = goFactory.Build(AssetBundleContainer.LoadGameObject("PaintMode_FrameCube", "DynamicEntities"));
            }

            _cubeInstance.SetActive(isPaintMode);
        }
    }
}
