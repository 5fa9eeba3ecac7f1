/*
 * Mutable camera state shared by the recorder, which reads the mouse angles, and playback, which
 * writes them.
 */
using Simulation;

namespace CustomClasses.ReplaySystem
{
    internal class ReplayCameraData
    {
        public ReplayCameraData(bool free)
        {
            this.free = free;
        }

        public bool free;

        public int distanceIndex;

        public float mouseHorizontalAngle;

        public float mouseVerticalAngle;

        public ZoomType zoomType;
    }
}
