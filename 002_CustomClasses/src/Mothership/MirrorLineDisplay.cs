/*
 * Moves and scales this transform so it draws the mirror line over the machine grid. Start
 * subscribes to mirrorMode.OnMirrorLineMoved and applies the current offsets at once, or zero
 * offsets when mirror mode is off.
 */
using Svelto.IoC;
using UnityEngine;

namespace Mothership
{
    public sealed class MirrorLineDisplay : MonoBehaviour
    {
        private Transform T;

        [Inject]
        internal MirrorMode mirrorMode { private get; set; }

        [Inject]
        internal IMachineMap machineMap { private get; set; }

        private void Start()
        {
            T = GetComponent<Transform>();
            mirrorMode.OnMirrorLineMoved += OnMirrorLineMoved;
            if (MirrorModeData.Enabled)
            {
                OnMirrorLineMoved(MirrorModeData.centerOffset, MirrorModeData.fullLineOffset);
            }
            else
            {
                OnMirrorLineMoved(0, 0);
            }
        }

        private void OnMirrorLineMoved(int centreLineOffset, int fullLineWidthOffset)
        {
            var scaleData = MachineScale.PlayerData;
            var size      = machineMap.GridSize();
            var pos       = T.localPosition;
            var localScale = T.localScale;

            // The centre column uses integer division, so a grid 33 wide gives 16, plus
            // centreLineOffset, before conversion to world units.
            pos.x = GridScaleUtility.WorldScale(size.x/2 + centreLineOffset, scaleData);
            // A zero width offset makes the line one cell wide (levelScale) and shifts it by half
            // a cell. Otherwise the line is a tenth of a cell thick and moves by levelScale only
            // for a positive offset.
            if (fullLineWidthOffset == 0)
            {
                localScale.x = scaleData.levelScale;
                pos.x += scaleData.halfCell;
            }
            else
            {
                localScale.x = GridScaleUtility.WorldScale(0.1f, scaleData);
                if (fullLineWidthOffset > 0) pos.x += scaleData.levelScale;
            }

            localScale.z = GridScaleUtility.WorldScale(size.z, scaleData);
            pos.z        = localScale.z * 0.5f; //set to the half length so that it appears to start at 0,0,0 and not actually 0,0,0

            T.localPosition = pos;
            T.localScale    = localScale;
        }
    }
}
