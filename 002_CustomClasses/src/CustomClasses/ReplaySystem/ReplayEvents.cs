using CustomClasses.ReplaySystem.Events;

namespace CustomClasses.ReplaySystem
{
    /// <summary>
    /// Playback event ids as compared against ReplayEvent.playbackEventId.
    /// </summary>
    internal static class ReplayEvents
    {
        public const int CubeCameraStateChanged = ReplayEventIds.CUBE_CAMERA_STATE_CHANGE;
    }
}
