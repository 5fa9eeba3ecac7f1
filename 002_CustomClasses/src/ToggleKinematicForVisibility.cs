/*
 * Switches a rigidbody object between active and paused depending on whether the main camera can
 * see it or is close to it. Awake caches the body, camera and child scripts, and Start adds the
 * multiplayer-only scripts. InitialiseKinematicVisibility supplies the screen margins and
 * distances. Each frame, outside singleplayer, Update decides visibility and compares it with
 * isPaused. When the state flips, Update sets isKinematic (if toggleRB allows) and starts
 * EnableObjects, which works through the cached scripts, trackers and headlights a frame at a
 * time.
 */
using UnityEngine;
using System.Collections.Generic;
using Simulation;
using Services.Web.Internal;
using System.Collections;
using Utility;
using Svelto.Tasks;
using Svelto.IoC;

public sealed class ToggleKinematicForVisibility : MonoBehaviour
{
    /// <summary>
    /// Set by InitialiseKinematicVisibility and compared as squares against a ground-plane
    /// distance; until that call they stay 0.
    /// </summary>
    float _cameraLowerInactivityDistance;
    float _cameraUpperInactivityDistance;
    float _maxCameraActivityDistance;

    float _findViewportTolerance = 0.2f;

    float _loseViewportTolerance = 0.1f;

    Rigidbody _rb;

    /// <summary>
    /// Filled in Awake from child scripts implementing IDisableOffScreen; EnableObjects switches
    /// them except those also held in _scriptsToDisableMultiplayer.
    /// </summary>
    List<MonoBehaviour> _scriptsToDisableOffScreen = new List<MonoBehaviour>();

    /// <summary>
    /// Filled in Start, and only outside singleplayer; being in this list keeps EnableObjects from
    /// enabling or disabling a script.
    /// </summary>
    List<MonoBehaviour> _scriptsToDisableMultiplayer = new List<MonoBehaviour>();

    List<IVisibilityTracker> _visiblityTrackers = new List<IVisibilityTracker>();

    List<HeadLightSwitch> _lights = new List<HeadLightSwitch>();

    Camera mainCam;
    Transform mainCamTransform;

    [Inject(true)]
    internal ZoomMode zoom
    {
        private get;
        set;
    }

    /// <summary>
    /// True while the object is treated as out of view; in singleplayer Update keeps it false.
    /// </summary>
    public bool isPaused { get; private set; }

    /// <summary>
    /// When false, Update still flips isPaused and runs EnableObjects but leaves isKinematic alone;
    /// Start also uses it as the enabled state of IDisableInMultiplayer scripts.
    /// </summary>
    public bool toggleRB
    {
        private get;
        set;
    }

    float _sqrMaxCameraActivityDistance;

    TaskRoutine _routine;

    void Awake()
    {
        toggleRB = true;

        _rb = GetComponent<Rigidbody>();
        // Outside multiplayer the body starts dynamic; in multiplayer its kinematic state is left
        // to Update.
        if (!WorldSwitching.IsMultiplayer())
        {
            _rb.isKinematic = false;
        }

        _lights.AddRange(GetComponentsInChildren<HeadLightSwitch>());

        MonoBehaviour[] scripts = GetComponentsInChildren<MonoBehaviour>();
        foreach (MonoBehaviour m in scripts)
        {
            if (m is IDisableOffScreen)
            {
                _scriptsToDisableOffScreen.Add(m);
            }
            if (m is IVisibilityTracker)
            {
                _visiblityTrackers.Add(m as IVisibilityTracker);
            }
        }

        // The camera is cached once, and Update skips all work while it is null.
        mainCam = Camera.main;
        mainCamTransform = mainCam.transform;
    }

	void Start()
    {
        // Nothing is collected in singleplayer, so _scriptsToDisableMultiplayer stays empty and
        // every IDisableOffScreen script gets toggled.
        if (WorldSwitching.IsSingleplayer())
        {
            return;
        }

        MonoBehaviour[] scripts = GetComponentsInChildren<MonoBehaviour>();
        foreach (MonoBehaviour m in scripts)
        {
            if (m is IDisableInMultiplayer)
            {
                _scriptsToDisableMultiplayer.Add(m);
                m.enabled = toggleRB;
            }

            IRemoteMultiplayer remoteMM = m as IRemoteMultiplayer;
            if (remoteMM != null)
            {
                remoteMM.isRemotePlayer = true;
            }
        }
    }

    /// <summary>
    /// With all distances still 0, the far cap in Update hides the object unless it is directly
    /// above or below the camera. Outside multiplayer the max distance grows by half, e.g. 100
    /// becomes 150, squared 22500.
    /// </summary>
    public void InitialiseKinematicVisibility(ToggleKinematicInfo toggleKinematicInfo)
    {
        _findViewportTolerance = toggleKinematicInfo.findViewportTolerance;
        _loseViewportTolerance = toggleKinematicInfo.loseViewportTolerance;
        _cameraLowerInactivityDistance = toggleKinematicInfo.cameraLowerInactivityDistance;
        _cameraUpperInactivityDistance = toggleKinematicInfo.cameraUpperInactivityDistance;
        _maxCameraActivityDistance = toggleKinematicInfo.maxCameraActivityDistance;
        if (!WorldSwitching.IsMultiplayer())
        {
            _maxCameraActivityDistance *= 1.5f;
        }
        _sqrMaxCameraActivityDistance = _maxCameraActivityDistance * _maxCameraActivityDistance;
    }

    void Update()
    {
        if (WorldSwitching.IsSingleplayer())
        {
            isPaused = false;
            return;
        }

		if (mainCam == null) {
			return;
		}

        Vector3 viewPoint =  mainCam.WorldToViewportPoint(_rb.worldCenterOfMass);

        // The margin depends on the current state: the narrower lose margin while paused, the wider
        // find margin while active.
        float viewportTolerance = isPaused ? _loseViewportTolerance : _findViewportTolerance;
        // The margin scales with zoom, so a scale of 2 turns a 0.2 margin into 0.4 beyond each
        // screen edge.
        viewportTolerance *= zoom.sqrDrawDistanceScale;
        // Viewport x and y run from 0 to 1 across the screen and z is depth, so z < 0 means the
        // point is behind the camera.
        bool bVisible =
        viewPoint.y >= -viewportTolerance && viewPoint.y <= 1 + viewportTolerance
        && viewPoint.x >= -viewportTolerance && viewPoint.x <= 1 + viewportTolerance
        && viewPoint.z >= 0;

        Vector3 worldCenterOfMass = _rb.worldCenterOfMass;
        Vector3 cameraPos = mainCamTransform.position;
        // Heights are zeroed, so distance is measured on the ground plane only.
        worldCenterOfMass.y = 0;
        cameraPos.y = 0;

        float dist = ( worldCenterOfMass - cameraPos ).sqrMagnitude;
        // Near the camera the object counts as visible even off-screen, with a smaller radius
        // while paused. With 25 and 30, an active object at 28 units (784 ≤ 900) stays active, but
        // once paused it must come within 25 (625) or get back on screen.
        bVisible = isPaused ? bVisible | dist <= _cameraLowerInactivityDistance*_cameraLowerInactivityDistance : bVisible | dist <= _cameraUpperInactivityDistance*_cameraUpperInactivityDistance;

        // Past the max radius the object is hidden even on screen; with 100 and scale 1 that is
        // beyond 10000 squared units.
        bVisible &= dist <= _sqrMaxCameraActivityDistance * zoom.sqrDrawDistanceScale;

		// Equal values mean the state must flip: paused and now visible, or active and now not
		// visible.
		if( isPaused == bVisible )
		{
			if( _routine != null )
			{
				// Stopping the previous run keeps two EnableObjects routines from interleaving
				// opposite changes.
				_routine.Stop();
			}

			isPaused = !bVisible;
			if( toggleRB )
			{
				_rb.isKinematic = !bVisible;
			}

			_routine = TaskRunner.Instance.CreateTask(EnableObjects(bVisible));
			_routine.Start();
		}
	}
	
	/// <summary>
	/// Applies one visibility change in three stages, one per list, waiting a frame before each
	/// stage whose list is not empty.
	/// </summary>
	IEnumerator EnableObjects(bool visible)
	{
        // Disable scripts that require it
        if (_scriptsToDisableOffScreen.Count > 0) // Make sure frame is over before disabling vehicle - crashes when expecting code because a reference was destroyed
        {
            yield return null;
        }

        for (int i = 0; i < _scriptsToDisableOffScreen.Count; ++i) // Don't disable if multiplayer tries to activate stuff in the update (e.g. network battery)
        {
            MonoBehaviour script = _scriptsToDisableOffScreen[i];
            if (script != null)
            {
                if (!_scriptsToDisableMultiplayer.Contains(script))
                {
                    script.enabled = visible;
                }
            }
            else
            {
                // Destroyed scripts compare equal to null, so the entry is dropped and i stepped
                // back so that whatever now sits in slot i is checked too.
                _scriptsToDisableOffScreen.UnorderredListRemoveAt(i--);
            }
        }

        // select visiblity tracking scripts and trigger
        if (_visiblityTrackers.Count > 0) // Make sure frame is over before disabling vehicle - crashes when expecting code because a reference was destroyed
        {
            yield return null;
        }

        for (int i = 0; i < _visiblityTrackers.Count; ++i)
        {
            IVisibilityTracker script = _visiblityTrackers[i];
            if (script != null)
            {
                script.isHidden = !visible;
            }
            else
            {
                _visiblityTrackers.UnorderredListRemoveAt(i--);
            }
        }

        if (_lights.Count > 0)
        {
            yield return null;
        }

        // Toggle headlight visibility
        for( int i = 0; i < _lights.Count; ++i )
        {
            HeadLightSwitch script = _lights[i];
            // Lights on inactive objects are skipped, and null entries stay in the list.
            if (script != null && script.gameObject.activeSelf)
            {
                script.SetVisible(visible);
            }
        }
    }
}

/// <summary>
/// Serializable settings handed to InitialiseKinematicVisibility; the lower and upper radii are the
/// near radii used while paused and while active.
/// </summary>
[System.Serializable]
public sealed class ToggleKinematicInfo
{
    public float findViewportTolerance = 0.2f;
    public float loseViewportTolerance = 0.1f;
    public float cameraLowerInactivityDistance = 25.0f;
    public float cameraUpperInactivityDistance = 30.0f;
    public float maxCameraActivityDistance = 100.0f;
}
