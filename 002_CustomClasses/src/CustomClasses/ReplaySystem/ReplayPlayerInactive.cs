/*
 * Implements IReplayPlayer when no playback runs: it reports not playing, never raises its events,
 * gives camera data built with true, returns a null metadata reader and throws when Replay is
 * read.
 */
#nullable disable warnings

using CustomClasses.ReplaySystem.Events;
using System;

namespace CustomClasses.ReplaySystem
{
    /// <summary>
    /// Used just to avoid getting Nullrefs when injecting IReplayPlayer
    /// </summary>
    internal class ReplayPlayerInactive : IReplayPlayer
    {
        public bool IsPlaying => false;
        public event Action<ReplayEvent> OnEvent;
        public event Action OnPlaybackEnded;

        private ReplayCameraData _camData = new ReplayCameraData(true);
        public ReplayCameraData CameraData => _camData;
        public Replay Replay => throw new InvalidOperationException("Check IsPlaying first!");
        public IReplayMetadataReader MetadataReader => null;
    }
}
