namespace Steamworks
{
    /// <summary>
    ///  The state that the audio playback operation is in.
    /// </summary>
    public enum AudioPlayback_Status
    {
        /// <summary>
        /// Undefined is 0, so an unset status reads as no playback yet.
        /// </summary>
        AudioPlayback_Undefined, // No audio playback has occured
        AudioPlayback_Playing,   // Audio is playing 
        AudioPlayback_Paused,    // Audio was paused (can be resumed)
        AudioPlayback_Idle,      // Audio stoped
    };
}
