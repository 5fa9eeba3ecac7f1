/*
 * Plays jet thrust sounds for a machine in five level bands, each with Start, Loop and End events
 * on one child emitter placed at the jets' level-weighted mean. About every quarter second, Update
 * marks which levels have an active jet with input. It posts play or stop events only for levels
 * that changed and stamps the time of each change. UpdatePower then ramps each level's Loop
 * Jet_Power from that time. An OTHER parameter flags levels that sit below a higher playing level.
 */
using Fabric;
using UnityEngine;

sealed internal class MachineJetAudio : MonoBehaviour
{
    private const float UPDATE_INTERVAL = 0.25f;
    CubeJet[] _jets = new CubeJet[0];
    CubeInstance[] _jetInstances;

    float TotalRampUpTime = 1f;
    float TotalFadeTime = 0.5f;

    /// <summary>
    /// Per-level state, indexed by jet Level minus 1: whether the level is on and when it last
    /// switched. UpdatePower uses that time as the start of its ramp.
    /// </summary>
    bool[] _isJetLevelPlaying = new bool[5];
    float[] _playStopTimePerLevel = new float[5];

    string[] _playSound = new string[5];
    string[] _loopSound = new string[5];
    string[] _stopSound = new string[5];
    /// <summary>
    /// Last OTHER value sent per level, so the parameter is re-sent only when it flips.
    /// </summary>
    bool[] _lastJetState = new bool[5];

    float _timeToUpdate;
    bool _initialized;

    /// <summary>
    /// Last Jet_Power sent per level, so an unchanged ramp is not sent again.
    /// </summary>
    float[] lastRamp = new float[5];

    GameObject _audioSource;

    void Start()
    {
        _jets = GetComponentsInChildren<CubeJet>();
        _audioSource = new GameObject("JetAudioSource");

        _audioSource.transform.SetParent(transform);
        _audioSource.transform.localPosition = GetMeanVector(_jets);

        int n = _jets.Length;
        _jetInstances = new CubeInstance[n];
        for (int i = 0; i < n; i++)
        {
            _jetInstances[i] = _jets[i].GetComponent<CubeInstance>();
        }
        SetAudioNames();
        _initialized = true;
    }


    /// <summary>
    /// Each jet is weighted by its Level, so a level 3 jet pulls the emitter three times as hard as
    /// a level 1 jet.
    /// </summary>
    Vector3 GetMeanVector(CubeJet[] jets)
    {
        if (jets.Length == 0) { return Vector3.zero; }
        Vector3 sum = Vector3.zero;
        int i = 0;
        foreach (CubeJet jet in jets)
        {
            for (int l = 0; l < jet.Level; l++)
            {
                sum += jet.transform.localPosition;
                i++;
            }
        }
        return sum/i;
    }


    void Update()
    {
        if (_timeToUpdate < 0 && _jets.Length > 0 )
        {
            _timeToUpdate = UPDATE_INTERVAL;
            bool[] shouldBePlaying = new bool[5];
            for (int i = 0; i < _jets.Length; i++)
            {
                if (_jets[i] != null && _jets[i].gameObject.activeSelf)
                {
                    if (_jets[i].input)
                    {
                        int jetLevel = _jets[i].Level;

                        // Levels 1 to 5 map to slots 0 to 4. Several jets at one level just set
                        // the same flag.
                        shouldBePlaying[jetLevel - 1] = true;
                    }
                }
            }
            // Handle those levels of thrust that are still playing even if they shouldn't be
            bool sendSignal = false;
            // The walk goes from the top level down, and sendSignal turns true only after the
            // first level that should play. That level itself gets OTHER 0 and every lower level
            // gets OTHER 1. With levels 4 and 2 on, slots 4 and 3 get 0 and slots 2, 1 and 0 get
            // 1.
            for (int level = _playSound.Length - 1; level >= 0; level--)
            {
                if (!sendSignal)
                {
                    if (_lastJetState[level])
                    {
                        Fabric.EventManager.Instance.SetParameter(_playSound[level], "OTHER", 0f, _audioSource);
                        Fabric.EventManager.Instance.SetParameter(_loopSound[level], "OTHER", 0f, _audioSource);
                        Fabric.EventManager.Instance.SetParameter(_stopSound[level], "OTHER", 0f, _audioSource);
                        _lastJetState[level] = false;
                    }
                }
                else
                {
                    if (!_lastJetState[level])
                    {
                        Fabric.EventManager.Instance.SetParameter(_playSound[level], "OTHER", 1f, _audioSource);
                        Fabric.EventManager.Instance.SetParameter(_loopSound[level], "OTHER", 1f, _audioSource);
                        Fabric.EventManager.Instance.SetParameter(_stopSound[level], "OTHER", 1f, _audioSource);
                        _lastJetState[level] = true;
                    }
                    
                }

                if (shouldBePlaying[level])
                {
                    
                    // Only on an off-to-on switch: Start and Loop begin, and any End still
                    // sounding is stopped.
                    if (!_isJetLevelPlaying[level])
                    {
                        _playStopTimePerLevel[level] = Time.time;
                        _isJetLevelPlaying[level] = true;
                        Fabric.EventManager.Instance.PostEvent(_playSound[level], EventAction.PlaySound, null, _audioSource);
                        Fabric.EventManager.Instance.PostEvent(_loopSound[level], EventAction.PlaySound, null, _audioSource);
                        Fabric.EventManager.Instance.PostEvent(_stopSound[level], EventAction.StopSound, null, _audioSource);
                    }

                    sendSignal = true;
                }
                else
                {
                    // On an on-to-off switch, Start stops and End plays. The Loop is not stopped
                    // here; only its Jet_Power ramp falls in UpdatePower.
                    if (_isJetLevelPlaying[level])
                    {
                        _playStopTimePerLevel[level] = Time.time;
                        _isJetLevelPlaying[level] = false;
                        Fabric.EventManager.Instance.PostEvent(_playSound[level], EventAction.StopSound, null, _audioSource);
                        Fabric.EventManager.Instance.PostEvent(_stopSound[level], EventAction.PlaySound, null, _audioSource);
                    }
                }
            }
            UpdatePower();
        }
        else
        {
            _timeToUpdate -= Time.deltaTime;
        }
    }
    
    /// <summary>
    /// Sets OTHER to one value on all three events of a level, the same triple Update writes
    /// inline.
    /// </summary>
    private void SetSetSoundParam(int level, float newValue)
    {
        Fabric.EventManager.Instance.SetParameter(_playSound[level], "OTHER", newValue, _audioSource);
        Fabric.EventManager.Instance.SetParameter(_loopSound[level], "OTHER", newValue, _audioSource);
        Fabric.EventManager.Instance.SetParameter(_stopSound[level], "OTHER", newValue, _audioSource);
    }



    void OnDisable()
    {
        // Returns early if Start never ran or the Fabric manager is gone, because then the names
        // and the emitter would not be set.
        if (!_initialized || Fabric.EventManager.Instance == null) { return; }

        for (int level = 0; level < 5; level++)
        {
            if (_isJetLevelPlaying[level])
            {
                _isJetLevelPlaying[level] = false;
                Fabric.EventManager.Instance.PostEvent(_playSound[level], EventAction.StopSound, null, _audioSource);
                Fabric.EventManager.Instance.PostEvent(_loopSound[level], EventAction.StopSound, null, _audioSource);
            }
            Fabric.EventManager.Instance.PostEvent(_stopSound[level], EventAction.StopSound, null, _audioSource);
                        
        }
    }

    /// <summary>
    /// A playing level ramps from 0 to 1 over TotalRampUpTime after switching on. A silent level
    /// falls from 1 to 0 over TotalFadeTime after switching off, so 0.2 s after a stop the value is
    /// (0.5-0.2)/0.5 = 0.6. A level that never switched has time 0, so its ramp is 0 once Time.time
    /// passes 0.5.
    /// </summary>
    public void UpdatePower()
    {
        for (int i = 0; i < _playSound.Length; i++)
        {
            float ramp;
            if (!_isJetLevelPlaying[i])
            { // Went From Play Mode to Silent Mode
                ramp = Mathf.Clamp01((TotalFadeTime - (Time.time - _playStopTimePerLevel[i])) / TotalFadeTime);

            }
            else
            {
                ramp = Mathf.Clamp01((Time.time - _playStopTimePerLevel[i]) / (TotalRampUpTime));
            }

            ramp = Mathf.Clamp01(ramp);
            if (ramp != lastRamp[i])
            {

            Fabric.EventManager.Instance.SetParameter(_loopSound[i], "Jet_Power", ramp, _audioSource);
                lastRamp[i] = ramp;
            }
        }
    }
    
    
    private void SetAudioNames()
    {
        _playSound[0] = "KUB_DEMO_fabric_Jet_lvl01_Start";
        _loopSound[0] = "KUB_DEMO_fabric_Jet_lvl01_Loop";
        _stopSound[0] = "KUB_DEMO_fabric_Jet_lvl01_End";
        _playSound[1] = "KUB_DEMO_fabric_Jet_lvl02_Start";
        _loopSound[1] = "KUB_DEMO_fabric_Jet_lvl02_Loop";
        _stopSound[1] = "KUB_DEMO_fabric_Jet_lvl02_End";
        _playSound[2] = "KUB_DEMO_fabric_Jet_lvl03_Start";
        _loopSound[2] = "KUB_DEMO_fabric_Jet_lvl03_Loop";
        _stopSound[2] = "KUB_DEMO_fabric_Jet_lvl03_End";
        _playSound[3] = "KUB_DEMO_fabric_Jet_lvl04_Start";
        _loopSound[3] = "KUB_DEMO_fabric_Jet_lvl04_Loop";
        _stopSound[3] = "KUB_DEMO_fabric_Jet_lvl04_End";
        _playSound[4] = "KUB_DEMO_fabric_Jet_lvl05_Start";
        _loopSound[4] = "KUB_DEMO_fabric_Jet_lvl05_Loop";
        _stopSound[4] = "KUB_DEMO_fabric_Jet_lvl05_End";
    }
}
