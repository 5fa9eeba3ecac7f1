/*
 * Contracts for recording and replaying a match. A recorder takes events, remote player motion and
 * typed metadata key by key. A player raises each ReplayEvent and a playback-ended event and
 * exposes a metadata reader. A ticker counts ticks and raises OnTick. Event type ids are plain
 * ushort constants, and deserialising an event reports one of three outcomes.
 */
using System;
using CustomClasses.ReplaySystem.Events;

namespace CustomClasses.ReplaySystem
{
    /// <summary>
    /// The TryGet forms cover byte, float, int and string but not bool, so a missing bool shows
    /// only through GetBool's valueWhenNotFound fallback.
    /// </summary>
    internal interface IReplayMetadataReader
    {
        bool GetBool(string key, bool valueWhenNotFound = false, bool print = false);
        byte GetByte(string key, byte valueWhenNotFound = 0, bool print = false);
        float GetFloat(string key, float valueWhenNotFound = 0f, bool print = false);
        int GetInt(string key, int valueWhenNotFound = 0, bool print = false);
        string GetString(string key, string valueWhenNotFound = "", bool print = false);
        bool TryGetByte(string key, out byte output);
        bool TryGetFloat(string key, out float output);
        bool TryGetInt(string key, out int output);
        bool TryGetString(string key, out string output);
    }

    internal interface IReplayMetadataRecorder
    {
        void SetBool(string key, bool value);
        void SetByte(string key, byte value);
        void SetFloat(string key, float value);
        void SetInt(string key, int value);
        void SetString(string key, string value);
    }

    internal interface IReplayPlayer
    {
        event Action<ReplayEvent> OnEvent;
        event Action OnPlaybackEnded;
        bool IsPlaying { get; }
        ReplayCameraData CameraData { get; }
        IReplayMetadataReader MetadataReader { get; }
        Replay Replay { get; }
    }

    internal interface IReplayRecorder
    {
        bool IsRecording { get; }
        ReplayCameraData CameraData { get; }
        IReplayMetadataRecorder MetadataRecorder { get; }
        void RecordEvent(ReplayEvent ev, int overridePlayTick = -1);
        void RecordRemotePlayerMotion(int playerId, MachineMotionDependency motion);
        void StopRecording();
    }

    internal interface IReplayTicker
    {
        event Action<int> OnTick;
        void StartTicking();
        void StopTicking();
        int GetCurrentTick();
        float GetPartialTime();
        void SetTickingInterval(float interval);
        /// <summary>
        /// Jump moves by a count of ticks rather than by a time, while SetTickingInterval takes a
        /// float interval.
        /// </summary>
        void Jump(int ticks);
    }

    internal enum ReplayCompressionLevel : byte
    {
        None = 0,
        GZip = 1,
        /// <summary>
        /// Byte-backed; GZip and BZip2 name the two standard compression formats.
        /// </summary>
        BZip2 = 2,
    }

    public enum ReplayStatus
    {
        Disabled = 0,
        Recording = 1,
        Playback = 2,
    }
}

namespace CustomClasses.ReplaySystem.Events
{
    internal enum ReplayEventDeserializeOutcome
    {
        /// <summary>
        /// Zero is OK, so a default outcome reads as success.
        /// </summary>
        OK = 0,
        FailedButCanStillRun = 1,
        Failed = 2,
    }

    internal static class ReplayEventIds
    {
        /// <summary>
        /// Each id here is distinct and none uses 0 or 1; the two network ids lie far above the
        /// small sequential ones.
        /// </summary>
        public const ushort NETWORK_EVENT = 59064;
        public const ushort NETWORK_SET_TIME = 59065;
        public const ushort CAMERA_DISTANCE = 2;
        public const ushort ZOOM_CHANGED = 3;
        public const ushort ALIGNMENT_RECTIFIER = 4;
        public const ushort SELF_DESTRUCTION = 5;
        public const ushort RELOAD = 6;
        public const ushort SPECTATED_PLAYER_CHANGED = 7;
        public const ushort MODIFIER_SET = 8;
        public const ushort MODIFIER_REMOVE = 9;
        public const ushort WALKER_LEG_STATE_CHANGE = 10;
        public const ushort CUBE_CAMERA_STATE_CHANGE = 11;
    }
}
