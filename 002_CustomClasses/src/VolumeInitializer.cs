/*
 * Initialize raises OnVolumeInitialized with the music and afx volumes; the empty default handler
 * removes the need for a null check.
 */
using System;

sealed class VolumeInitializer
{
    public event Action<float, float> OnVolumeInitialized = delegate { };

    public void Initialize(float music, float afx)
    {
        OnVolumeInitialized(music, afx);
    }
}
