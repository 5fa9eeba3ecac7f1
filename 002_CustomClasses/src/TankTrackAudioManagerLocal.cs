/*
 * Adds a second, looping Unity AudioSource layer for the local machine on top of the Fabric track
 * event. The base constructor calls the overridden CalculateTrackLevel, which creates that source
 * on the audio object when the level is above zero. Each Tick refreshes the grounded flag before
 * base Tick drives play, stop and UpdateRPMRatio, and those overrides keep the extra source in
 * step. Its pitch follows the RPM ratio. Its volume follows the ratio while grounded and eases
 * toward half the base volume in the air.
 */
using UnityEngine;

/// <summary>
/// Extension of a basic TankTrackAudioManager.
/// Contains functionality that only applies to local player machine.
/// eg. Air/Ground sound filtering
/// </summary>
internal class TankTrackAudioManagerLocal : TankTrackAudioManager
{
    /// <summary>
    /// Secondary track audio source
    /// </summary>
    private AudioSource _tracksAudioSource;

    private const float BASE_VOL = 0.156f;
    /// <summary>
    /// Field initializers run before the base constructor, so _basePitch is already 1 when the base
    /// constructor's call to CalculateTrackLevel adjusts it.
    /// </summary>
    private float _basePitch = 1, _baseVolume = BASE_VOL;
    private bool grounded = true;
    private Rigidbody rb;
    private CubeTankTrack[] _tracks;

    public TankTrackAudioManagerLocal(Rigidbody root, CubeTankTrack[] tracks)
        : base(root, tracks)
    {
        // These are assigned only after the base constructor returns, which is why
        // CalculateTrackLevel works from its parameter rather than from _tracks.
        rb = root;
        _tracks = tracks;
    }

    internal override void Tick(float deltaTime)
    {
        CheckIfGrounded();
        base.Tick(deltaTime);
    }

    private void CheckIfGrounded()
    {
        // Any single non-null, active, grounded track sets the flag, and an empty array leaves it
        // false, which selects the airborne volume path.
        grounded = false;

        foreach (var item in _tracks)
        {
            if (item != null && item.gameObject.activeInHierarchy && item.isGrounded)
            {
                grounded = true;
                return;
            }
        }
    }

    protected override GameObject ProvideSourceGameObject()
    {
        return new GameObject("TankTracksAudio_Local");
    }

    /// <summary>
    /// Override toward the structure of this class
    /// Adds secondary audiosource after basic calculation
    /// </summary>
    /// <returns>calculated level</returns>
    protected override int CalculateTrackLevel(CubeTankTrack[] tracks)
    {
        int level = base.CalculateTrackLevel(tracks);
        
        // The base returns 0 for an empty track array, so no source is created, and every later
        // use checks _tracksAudioSource for null.
        if(level > 0)
        {
            _tracksAudioSource = _audioObject.AddComponent<AudioSource>();
            InitiateAudioSource(_tracksAudioSource, level);
        }

        return level;
    }

    internal void InitiateVolumeControl(MasterVolumeController volumeController)
    {
        // The starting volume scales with the AFX volume, while later changes arrive through the
        // event's sfx argument.
        _baseVolume = BASE_VOL * volumeController.GetAFXVolume();
        volumeController.OnChangeMasterVolumes += OnVolumesChanged;        
    }

    private void OnVolumesChanged(float mus, float sfx)
    {
        if(_tracksAudioSource != null)
            _baseVolume = BASE_VOL * sfx;
    }

    private void InitiateAudioSource(AudioSource src, int level)
    {
        src.playOnAwake = false;
        src.panLevel = 0.8f;
        src.minDistance = 10;
        src.maxDistance = 100;
        src.spread = 0.8f;
        src.volume = 0;

        //temporary solution
        src.loop = true;

        // For levels 1 to 5 the clip is set, and any other level leaves both clip and pitch
        // untouched. For example, level 3 gives a base pitch of 1.1 + 0.15 = 1.25.
        switch (level)
        {
            case 1:
                src.clip = AssetBundleContainer.LoadAudioClip("TankTracks_TracksT7");
                _basePitch = 1.25f;
                break;

            case 2:
                src.clip = AssetBundleContainer.LoadAudioClip("TankTracks_TracksT7");
                _basePitch = 1.186f;
                break;

            case 3:
                src.clip = AssetBundleContainer.LoadAudioClip("TankTracks_TracksT7");
                _basePitch = 1.1f;
                break;
            case 4:
                src.clip = AssetBundleContainer.LoadAudioClip("TankTracks_TracksT7");
                _basePitch = 0.95f;
                break;
            case 5:
                src.clip = AssetBundleContainer.LoadAudioClip("TankTracks_TracksT7");
                _basePitch = 0.83f;
                break;
        }

        _basePitch += 0.15f;
    }

    protected override void PlayTankTrackAudio()
    {
        base.PlayTankTrackAudio();

        if (_tracksAudioSource != null)
        {
            _tracksAudioSource.Play();            
        }
    }

    protected override void StopTankTrackAudio()
    {
        base.StopTankTrackAudio();

        if (_tracksAudioSource != null)
            _tracksAudioSource.Stop();
    }

    protected override void UpdateRPMRatio(float rpmRatio, float dt)
    {
        base.UpdateRPMRatio(rpmRatio, dt);

        if (_tracksAudioSource != null)
        {
            // Restarts the source if it has stopped while the Fabric sound is still flagged as
            // playing.
            if (_soundPlaying && !_tracksAudioSource.isPlaying)
                _tracksAudioSource.Play();

            // Pitch rises at 12*dt and falls at 7*dt, and the RPM contribution is capped at 1. For
            // example, base 1.25 with a ratio of 0.5 targets 1.45.
            float vanishRate = 7 * dt;
            float newPitch = _basePitch + Mathf.Min(1, rpmRatio * 0.4f);

            if (_tracksAudioSource.pitch < newPitch)
            {
                vanishRate = 12 * dt;
            }

            _tracksAudioSource.pitch = Mathf.Lerp(_tracksAudioSource.pitch, newPitch, vanishRate);
            if (grounded)
            {
                // Reaches full base volume once the ratio is at least 1/3. For example, a ratio of
                // 0.1 targets 0.3 * 0.156 ≈ 0.047.
                _tracksAudioSource.volume = Mathf.Lerp(_tracksAudioSource.volume, _baseVolume * Mathf.Clamp01(rpmRatio * 3), 2 * dt);
            }
            else
            {
                // In the air, the volume ignores RPM and drifts toward half the base volume at the
                // slower rate of 0.5*dt.
                _tracksAudioSource.volume = Mathf.Lerp(_tracksAudioSource.volume, _baseVolume * 0.5f, 0.5f * dt);
            }
        }
    }
}
