/*
 * Keeps the machine's mass-weighted center of mass and total mass. Cube adds, cube removals and
 * machine moves only mark the state dirty. LateTick recalculates after a short countdown, then
 * raises OnCenterOfMassUpdated with the new values.
 */
using Framework.Tick;
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;

namespace CustomClasses.Mothership
{
    public class EditorMassUtility : IWaitForFrameworkInitialization, ILateTickable
    {
        public delegate void CenterOfMassUpdate(Vector3 centerOfMass, float totalMass);

        public CenterOfMassUpdate OnCenterOfMassUpdated;

        [Inject(true)]
        internal IMachineMap machineMap { get; private set; }
        [Inject(true)]
        internal MachineMover mover { get; private set; }

        /// <summary>
        /// Used when total mass is zero; the megaship value applies when the grid is wider than 33
        /// cells in x.
        /// </summary>
        readonly Vector3 DefaultCenterOfMass = new Vector3(3.195919f, 1f, 3.48177f);
        readonly Vector3 DefaultCenterOfMassMegaship = new Vector3(4.93f, 1f, 5.2f);
        private Vector3 _com;
        private float _mass;
        private bool _dirty = false;
        private int _ticker;

        public Vector3 CenterOfMass => _com;
        public float Mass => _mass;


        public void OnFrameworkInitialized()
        {
            machineMap.OnAddCubeAt += OnCubeAddedAt;
            machineMap.OnRemoveCubeAt += OnCubeRemovedAt;
            mover.OnMachineMoved += OnMachineMoved;
        }

        void OnMachineMoved(Int3 obj)
        {
            SetDirty();
        }

        void OnCubeAddedAt(Byte3 pos, MachineCell cell)
        {
            SetDirty();
        }

        void OnCubeRemovedAt(Byte3 pos, MachineCell cell)
        {
            SetDirty();
        }

        void RecalculateCenterOfMass()
        {
            var cubes = machineMap.GetAllInstantiatedCubes();

            var data = MachineScale.PlayerData;

            _mass = 0;
            _com = Vector3.zero;

            foreach (var cell in cubes)
            {
                _mass += cell.mass;
                Quaternion rot = CubeData.IndexToQuat(cell.rotationIndex);
                // Each cube adds its cell's world position plus its rotated, scaled local COM
                // offset, weighted by its mass; the sum is divided by the total mass below.
                _com += (GridScaleUtility.GridToWorld(cell.gridPos, data) + GridScaleUtility.WorldScale(rot * cell.comOffset, data)) * cell.mass;
            }

            if (_mass != 0)
            {
                _com /= _mass;
            }
            else
            {
                if (machineMap.GridSize().x > 33)
                {
                    _com = DefaultCenterOfMassMegaship;
                }
                else
                {
                    _com = DefaultCenterOfMass;
                }
            }

            OnCenterOfMassUpdated?.Invoke(_com, _mass);
        }
        public void LateTick(float deltaSec)
        {
            if (_dirty)
            {
                // SetDirty sets the counter to 1, so the recalculation runs on the third late tick
                // (1→0, 0→−1, then recalculate). A new change during the countdown starts it over.
                if (_ticker >= 0)
                {
                    _ticker--;
                }
                else
                {
                    RecalculateCenterOfMass();
                    _dirty = false;
                }
            }
        }

        void SetDirty()
        {
            _ticker = 1;
            _dirty = true;
        }
    }
}
