/*
 * Pushes a cubic build-grid size into the injected machine map. The inspector values are sent once
 * at Start, and afterwards one edge length is sent each time the mothership selector reports a
 * large mothership. Both dependencies are optional, so each call is skipped when its injection is
 * absent.
 */
using UnityEngine;
using Svelto.IoC;

namespace Mothership
{
    public sealed class GridSizeData : MonoBehaviour
    {
        public int GridSize_X = 33;
        public int GridSize_Y = 33;
        public int GridSize_Z = 33;

        [Inject(optional = true)]
        internal IMachineMap machineMap { private get; set; }

        [Inject(optional = true)]
        internal MothershipSelector mothershipSelector { private get; set; }

        void Start()
        {
            if (machineMap != null)
            {
                // Casting to byte keeps only the low eight bits, so a value above 255 wraps; for
                // example, 300 becomes 44.
                machineMap.SetGridSize((byte)GridSize_X, (byte)GridSize_Y, (byte)GridSize_Z);
            }

            if (mothershipSelector != null)
            {
                mothershipSelector.AddOnUseLargeMothership(UseLargeMothership);
            }
        }

        void OnDestroy()
        {
            if (mothershipSelector != null)
            {
                mothershipSelector.RemoveOnUseLargeMothership(UseLargeMothership);
            }
        }

        void UseLargeMothership(uint mothershipSize)
        {
            if (machineMap == null)
            {
                return;
            }

            machineMap.SetGridSize((byte)mothershipSize, (byte)mothershipSize, (byte)mothershipSize);
        }
    }
}
