using System;
using Svelto.IoC;

namespace Mothership
{
    /// <summary>
    /// The editor's mirror mode: toggled from editing input, with a mirror line that moves half a
    /// cell per step. The line sits on the centre of a cell when fullLineOffset is 0, otherwise on
    /// the border to the next cell. The state is kept in MirrorModeData.
    /// </summary>
    internal sealed class MirrorMode : IHandleEditingInput
    {
        [Inject(true)]
        internal IMachineMap machineMap { private get; set; }

        public event Action<bool> OnMirrorModeChanged = delegate { };
        public event Action<int, int> OnMirrorLineMoved = delegate { };

        int _halfCellSteps;

        public bool IsEnabled
        {
            get { return MirrorModeData.Enabled; }
        }

        public void HandleEditingInput(InputEditingData data)
        {
            if (data[EditingInputAxis.MIRROR_MODE] == 1f)
            {
                MirrorModeData.Enabled = !MirrorModeData.Enabled;
                OnMirrorModeChanged(MirrorModeData.Enabled);
            }

            float move = data[EditingInputAxis.MOVE_MIRROR_LINE];
            if (MirrorModeData.Enabled && move != 0f)
                MoveLine(move > 0f ? 1 : -1);
        }

        /// <summary>
        /// The grid column a cube at column x is mirrored to.
        /// </summary>
        public int GetMirroredX(int x)
        {
            int centreColumn = machineMap.GridSize().x / 2 + MirrorModeData.centerOffset;
            return 2 * centreColumn + MirrorModeData.fullLineOffset - x;
        }

        void MoveLine(int step)
        {
            int halfWidth = machineMap.GridSize().x / 2;
            int steps = _halfCellSteps + step;
            if (steps < -2 * halfWidth || steps > 2 * halfWidth - 1)
                return;

            _halfCellSteps = steps;
            MirrorModeData.centerOffset = steps >> 1;
            MirrorModeData.fullLineOffset = steps & 1;
            OnMirrorLineMoved(MirrorModeData.centerOffset, MirrorModeData.fullLineOffset);
        }
    }
}
