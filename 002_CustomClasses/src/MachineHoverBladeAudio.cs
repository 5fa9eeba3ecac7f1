/*
 * Gives a machine's hover blades one sound source. Start gathers the child blades, puts a new
 * child emitter at their level-weighted mean position, and posts one play event chosen by the
 * highest blade level. About every quarter second, Update sends two parameters to that same event
 * on that emitter. MOMENTUM is 1 when any active blade has a movement input and 0 otherwise. POWER
 * is a slowly decaying peak of blade lateral force. Nothing is posted when the machine has no
 * blades.
 */
using Fabric;
using UnityEngine;

sealed internal class MachineHoverBladeAudio : MonoBehaviour
{
    private const float POWER_MULTIPLIER = 10f;
    private const float POWER_FALLOFF_SPEED = 0.1f;
    private const float UPDATE_INTERVAL = 0.25f;
    CubeHoverBlade[] _hoverBlades = new CubeHoverBlade[0];
    CubeInstance[] _cubeInstances;
    /// <summary>
    /// Starts at 1, so the event index is never below 0 even if every blade reports a lower level.
    /// </summary>
    int _highestLevel = 1;
    string[] eventNames;
    float _compositePower;
    /// <summary>
    /// Countdown to the next parameter push. It starts at 0, so the first push comes on the second
    /// frame, after one decrement makes it negative.
    /// </summary>
    float _timeToUpdate;

    GameObject _audioSource;

    void Start()
    {
        _hoverBlades = GetComponentsInChildren<CubeHoverBlade>();
        _audioSource = new GameObject("HoverAudioSource");
        _audioSource.transform.SetParent(transform);
        _audioSource.transform.localPosition = GetMeanVector(_hoverBlades);
        if (_hoverBlades.Length > 0)
        {
            _cubeInstances = new CubeInstance[_hoverBlades.Length];
            for (int i = 0; i < _hoverBlades.Length; i++)
            {
                _cubeInstances[i] = _hoverBlades[i].GetComponent<CubeInstance>();
            }
            eventNames = new string[5] {
            "KUB_DEMO_fabric_Hover_lvl01",
            "KUB_DEMO_fabric_Hover_lvl02",
            "KUB_DEMO_fabric_Hover_lvl03",
            "KUB_DEMO_fabric_Hover_lvl04",
            "KUB_DEMO_fabric_Hover_lvl05" };
            StartHoverBladeAudio();
        }
    }

    /// <summary>
    /// Each blade is counted Level times, and a mega blade twice per level, so bigger blades pull
    /// the emitter toward them. For example, a level 2 blade at x=0 and a level 1 blade at x=3 give
    /// (0+0+3)/3 = 1.
    /// </summary>
    Vector3 GetMeanVector(CubeHoverBlade[] hovers)
    {
        if (hovers.Length == 0) { return Vector3.zero; }
        Vector3 sum = Vector3.zero;
        int i = 0;
        foreach (CubeHoverBlade hover in hovers)
        {
            for (int l = 0; l < hover.Level; l++)
            {
                sum += hover.transform.localPosition;
                i++;

                if (hover.isMegaBlade)
                {
                    sum += hover.transform.localPosition;
                    i++;
                }
            }
        }
        return sum / i;
    }


    void StartHoverBladeAudio()
    {
        foreach (CubeHoverBlade hover in _hoverBlades)
        {
            int hoverLevel = hover.Level;
            if (hoverLevel > _highestLevel)
            {
                _highestLevel = hoverLevel;
            }
        }
        // Only the highest level's event plays, at index level minus one. Update must use this
        // same name and emitter for its parameters to reach it.
        Fabric.EventManager.Instance.PostEvent(eventNames[_highestLevel - 1], EventAction.PlaySound, null, _audioSource);
    }



    void Update()
    {

        if (_timeToUpdate < 0 && _hoverBlades.Length > 0)
        {
            _timeToUpdate = UPDATE_INTERVAL;
            float forceBoost = 0f;
            // Each push lowers power by this frame's deltaTime times 0.1, so 0.02 s gives 0.002.
            // Any higher blade reading in the loop below then replaces the value.
            _compositePower = Mathf.Clamp01(_compositePower - (Time.deltaTime * POWER_FALLOFF_SPEED));
            foreach (CubeHoverBlade hover in _hoverBlades)
            {
                if (hover != null && hover.gameObject.activeSelf)
                {
                    Vector3 compositeForce = hover.GetCompositeForce();
                    compositeForce.y = 0;
                    // Ratio of horizontal force to the blade's maximum, clamped to 0..1. A
                    // magnitude of 5 against a maxLateralForce of 10 gives 0.5.
                    float pow = Mathf.Clamp01(1f / hover.maxLateralForce * compositeForce.magnitude);
                    float moveVec = 0f;

                    if (hover.cubeInput.Forward || hover.cubeInput.Back || hover.cubeInput.Left || hover.cubeInput.Right || hover.cubeInput.Up || hover.cubeInput.Down)
                    {
                        moveVec = 1f;
                    }

                    if (pow > _compositePower)
                    {
                        _compositePower = pow;
                    }

                    if (moveVec > forceBoost) {
                        forceBoost = moveVec;
                    }
                }
            }


            _compositePower = Mathf.Clamp01(_compositePower);

            Fabric.EventManager.Instance.SetParameter(eventNames[_highestLevel - 1], "MOMENTUM", forceBoost, _audioSource);
            Fabric.EventManager.Instance.SetParameter(eventNames[_highestLevel - 1], "POWER", _compositePower, _audioSource);
        }
        else
        {
            _timeToUpdate -= Time.deltaTime;
        }
    }

}
