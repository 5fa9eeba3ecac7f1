using UnityEngine;
using System.Collections.Generic;
using Fabric;

/// <summary>
/// Brief: Extracts and handles basic logic from FTankTracksAudio.
/// 
/// Contains all tracks from one machine, calculates average rpm and assigns that info to FTankTracksAudio.
/// Also handles movement functionality.
/// </summary>
internal class TankTrackAudioManager
{
    private const float stoppedThreshold = 0.1f;

    /// <summary>
    /// Complete gameobject that's used for audio generation
    /// </summary>
    protected GameObject _audioObject;

    /// <summary>
    /// List containing all scripts controlling graphic representation of tank track
    /// </summary>
    private List<TankTrackGraphics> _tankTracks = new List<TankTrackGraphics>();

    /// <summary>
    /// Amount of time the machine has been moving 
    /// </summary>
    private float _timeMoving = 0f;

    /// <summary>
    /// Amount of time the machine has been stationary
    /// </summary>
    private float _timeStopped = 0f;

    /// <summary>
    /// Current offset which is passed to the pitch parameter of the FMOD event
    /// </summary>
    private float _rpmOffset = 0f;

    /// <summary>
    /// Local dictionary so trackgraphics and their max RPM aren't checked too often
    /// </summary>
    private Dictionary<TankTrackGraphics, float> _maxRPMPerTrack = new Dictionary<TankTrackGraphics, float>();

    /// <summary>
    /// Flag which determines if the track sound is playing
    /// </summary>
    protected bool _soundPlaying = false;

    private string audioEvent = "TankTracks_T3";

    public TankTrackAudioManager(Rigidbody root, CubeTankTrack[] tracks)
    {
        // Virtual call from the constructor: overrides run before the derived constructor body.
        _audioObject = ProvideSourceGameObject();
        Transform t = _audioObject.transform;
        t.parent = root.transform;
        t.position = root.worldCenterOfMass;

        foreach (CubeTankTrack item in tracks)
        {
            // Each track needs a TankTrackGraphics on the same object; a null key would make the
            // dictionary throw.
            TankTrackGraphics track = item.GetComponent<TankTrackGraphics>();
            _tankTracks.Add(track);
            // Max RPM is cached once here and used below as the divisor for each track's ratio.
            _maxRPMPerTrack[track] = item.maxRPM;
        }

        CalculateTrackLevel(tracks);
    }

    protected virtual GameObject ProvideSourceGameObject()
    {
        return new GameObject("TankTracksAudio");
    }

    internal virtual void Tick(float deltaTime)
    {
        // After every track has been destroyed and removed, later calls stop here.
        if (_tankTracks.Count <= 0)
            return;

        //Find and remove missing TankTrackGraphics
        _tankTracks.RemoveAll(t => t == null);

        int count = 0;
        float maxRPM = 0;

        for (int i = 0; i < _tankTracks.Count; i++)
        {
            TankTrackGraphics track = _tankTracks[i];
            if (track.gameObject.activeInHierarchy)
            {
                // Example: a current max of 150 against a cached 300 gives 0.5.
                float rpmRatio = track.maxRPM / _maxRPMPerTrack[track];

                maxRPM = Mathf.Max(maxRPM, rpmRatio);

                ++count;
            }
        }

        // Sound plays while any track is active and stops when none are.
        if (count == 0 &&
            _soundPlaying)
        {
            //Stop sound when no active track
            StopTankTrackAudio();
        }
        else if (count > 0 &&
                 !_soundPlaying)
        {
            PlayTankTrackAudio();
        }

        if (maxRPM >= stoppedThreshold)
        {
            //Machine is moving, keep increasing time and reset stopped time
            _timeMoving += deltaTime;
            _timeStopped = 0f;
        }
        else if (_timeMoving > 10f)
        {
            //Machine isn't moving and has been moving over 10 seconds
            //Begin to increment the counter and keep moving time the same
            _timeStopped += deltaTime;
        }
        else
        {
            //Machine isn't moving and has been moving less than 10 seconds
            _timeMoving -= (deltaTime * 0.2f);
            if (_timeMoving < 0)
                _timeMoving = 0f;

            _timeStopped = 0;
        }

        //Due to WWISE AC not having timers, I use the pitch parameter to track for how long the
        //machine has been stopped and signal the FMOD event to fade off
        _rpmOffset = (_timeStopped - 1.475f) * 0.3f;
        if (_rpmOffset <= 0f)
            _rpmOffset = 0f;

        if (_rpmOffset >= 0.45f)
            _timeMoving = 0f;

        UpdateRPMRatio(maxRPM, deltaTime);

    }

    /// <summary>
    /// Calculate track level and initialize FTankTracksAudio
    /// </summary>
    protected virtual int CalculateTrackLevel(CubeTankTrack[] tracks)
    {
        if(tracks.Length == 0)
            return 0;

        int sum = 0;

        for(int i = 0; i < tracks.Length; i++)
        {
            sum += tracks[i].Level;
        }

        // Integer division: levels 3 and 4 average to 3.
        int average = sum / tracks.Length;

        CubeTankTrack closest = tracks[0];
        foreach(var item in tracks)
        {
            // Strict comparison, so on a tie the earlier track wins.
            if(Mathf.Abs(item.Level - average) < Mathf.Abs(closest.Level - average))
            {
                closest = item;
            }
        }

        // This rewrites the track's own audioEvent, not only the value kept here.
        if (closest.audioEvent == "TankTracks_T9")
            closest.audioEvent = "TankTracks_T7";

        audioEvent = closest.audioEvent;
        return closest.Level;
    }

    protected virtual void PlayTankTrackAudio()
    {
        Fabric.EventManager.Instance.PostEvent(audioEvent, EventAction.PlaySound, null, _audioObject);
        _soundPlaying = true;
    }

    protected virtual void StopTankTrackAudio()
    {
        Fabric.EventManager.Instance.PostEvent(audioEvent, EventAction.StopSound, null, _audioObject);
        _soundPlaying = false;
    }

    protected virtual void UpdateRPMRatio(float rpmRatio, float dt)
    {
        // The offset adds at most 0.075, reached after 1.725 s stopped.
        Fabric.EventManager.Instance.SetParameter(audioEvent, "MAXSPEED", rpmRatio + Mathf.Min(_rpmOffset, 0.075f), _audioObject);
    }
}
