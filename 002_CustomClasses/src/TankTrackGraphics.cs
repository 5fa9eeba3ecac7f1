using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// Brief: This script has two parts (local player, remote player)
/// Local player: Rotating the wheels, suspension and scrolling is controlled assigning colider input.
/// Remote player: Rotating the wheels, suspension and scrolling is infered from amount the tank has moved.
/// </summary>

public class TankTrackGraphics : MonoBehaviour, IDisableOffScreen, IRemoteMultiplayer, IIsGrounded, INotifyMachineRecoloured, Framework.Tick.ILateTickable
{
	/// <summary>
	/// From 1 / 1.5
	/// </summary>
	private const float ROTATION_SPEED_MULT = 0.66667f;

	/// <summary>
	/// The suspension items.
	/// </summary>
	public TrackSuspensionItem[] suspensionItems = new TrackSuspensionItem[0];
	
	/// <summary>
	/// The spinning items.
	/// </summary>
	public WheelSpinItem[] spinningItems = new WheelSpinItem[0];
	
	/// <summary>
	/// The base rotation.
	/// </summary>
	public Transform baseRotation;
	
	/// <summary>
	/// The track scroll.
	/// </summary>
	public TrackScrollItem trackScroll;

    /// <summary>
    /// CachedTransform
    /// </summary>
    private Transform T;

	/// <summary>
	/// Track should be constantly active.
	/// Hide track body decals when off camera
	/// </summary>
	private bool _wasInRange = true;

	/// <summary>
	/// The suspension wheel hit.
	/// </summary>
	private WheelHit _wheelHit;

    private RaycastHit _raycastHit;

	/// <summary>
	/// layer mask. initialized at start().
	/// </summary>
	private int _raycastLayer;

    /// <summary>
    /// calculating speed/RPM for remote player
    /// </summary>
    private Vector3 _prevPos;

    /// <summary>
    /// current RPM for remote player
    /// </summary>
    private float _remoteSpeed;

	/// <summary>
	/// flag to put off physics until tick is initiated.
	/// </summary>
    private bool _isReady;

    /// <summary>
    /// performance optimization.
    /// </summary>
    private int _numSuspensionItems;

    /// <summary>
    /// performance optimization.
    /// </summary>
    private int _numSpinningItems;

	/// <summary>
	/// flag for IGrounded.
	/// </summary>
	public bool isGrounded { get; set; }

    /// <summary>
    /// For the sake of recyclability, in favor of thousand ifs.
    /// Contain driving seat rigidbody here
    /// </summary>
    private Transform _drivingSeat;
    /// <summary>
    /// Chooses collider-driven (false) or movement-driven (true) wheel, scroll and sound values.
    /// </summary>
    public bool isRemotePlayer { get; set; }

    /// <summary>
    /// Current RPM of the track
    /// </summary>
    public float rpm { get; private set; }

    /// <summary>
    /// Highest absolute wheel RPM of the track
    /// </summary>
    public float maxRPM { get; private set; }

    /// <summary>
    /// Instead of RigidBody.position.
    /// Since some of those get killed/destroyed
    /// </summary>
    private Rigidbody _rb;

    private bool _oppositeDrivingSeat;
    private CameraHelper _cameraHelper;

	/// <summary>
	/// Initialises suspension, spinning and scrolling items.
	/// </summary>
	private void Start () 
    {
        // Initialise also sets T and _prevPos, so either may run first.
        T = base.transform;

	    // init backup position for remote player
	    _prevPos = T.position;

	    // offscreen visibility flag
	    _raycastLayer = 1 << GameLayers.TERRAIN | 1 << GameLayers.PROPS;

	    // Counts are cached here, so arrays resized after Start are not picked up by the update
	    // loops.
	    _numSuspensionItems = suspensionItems.Length;
	    _numSpinningItems = spinningItems.Length;

		// init suspension list
		for(int i=0; i<_numSuspensionItems; i++) {
			suspensionItems[i].InitSuspension (T, baseRotation);
        }

		// init spinning list
		foreach (WheelSpinItem o in spinningItems) {
			o.InitSpinning ();
        }

		// init scrolling list
		trackScroll.InitScrolling (T);

		// LateTick does nothing until this is set; OnEnable registers for ticks before Start runs.
		_isReady = true;
	}

    private void OnEnable()
    {
        // Paired with OnDisable, so only enabled tracks are ticked.
        TickBehaviour.Instance.AddLate(this);
    }

    private void OnDisable()
    {
        TickBehaviour.Instance.RemoveLate(this);
    }

    /// <summary>
    /// Resizable machines can update this live,
    /// so this is get-based, not init or set-based.
    /// </summary>
    /// <param name="dT">deltaTime</param>
    public void GraphicsTick(float dT)
    {
        // A zero dT would divide by zero in the remote speed below.
        if (dT < float.Epsilon)
            return;

        // update driving tracks
        UpdateTrackScrolling(dT);

        //Get position for distance checks = rb position, because it's getting destroyed
        Vector3 newPos = T.position;

        // if this is really remote, do culling + prep for impulse-based track graphics calculation
        if (isRemotePlayer)
        {
            // Remote tracks need Initialise first, which supplies the camera helper, rigidbody and
            // driving seat.
            bool newInRange = _cameraHelper.InRangeToMachine(_rb, 150f, true);
            if (newInRange != _wasInRange)
            {
                OnInCameraRangeChanged(newInRange);
                _wasInRange = newInRange;
            }

            //  If it is not in a valid camera range, stop, so that we don't calculate backwards distance => positive track velocity => turning track sound off
            if (!newInRange)
            {
                //  To keep the node position updated without updating the node movement graphics
                _prevPos = T.position;
                return;
            }

            // calculate speed
            float dist = Vector3.Dot(newPos - _prevPos, _drivingSeat.forward);

            //  This might not work for a vertical machine
            _remoteSpeed = -dist / dT;

            // Flipping corrects for a track mounted with its up axis against the seat's right.
            if (_oppositeDrivingSeat)
                _remoteSpeed = -_remoteSpeed;
        }

        // Updated for local tracks too, though only the remote path reads it.
        _prevPos = newPos;

        // basic MD support
        if (QualitySettingsUtility.qualityLevel == 0 && isRemotePlayer)
            return;

        // update suspension
        for (int i = 0;i < _numSuspensionItems; i++)
            UpdateSuspension(suspensionItems[i], dT, 1f);
    }
    
    /// <summary>
    /// Re-worked for performance, fixes problem that driving seat tracks weren't adjusting during size change, because TickableRoot
    /// Issue resolved with moving size change to second launcher resize launcher
    /// </summary>
    public void LateTick(float deltaSec)
    {

        // Guards against ticks that arrive before Start.
        if (!_isReady)
            return;

        //  Driving tracks, update suspension
        GraphicsTick(deltaSec);

        //Don't perform wheel spin if it's not in range
        if (!_wasInRange)
            return;

        // if this is a local player, update wheels from collider
        if (!isRemotePlayer)
        {
            // Local wheels all spin at the average of the queued window, which is 0 when averaging
            // is off.
            float averageRpm = GetAverageRPM();
            for (int i = 0; i < _numSpinningItems; i++)
                UpdateWheelSpinning(spinningItems[i], averageRpm, deltaSec);
        }
        else  // update wheels from calculated rpm
        {
            for (int i = 0; i < _numSpinningItems; i++)
            {
                var spinItem = spinningItems[i];
                // Each remote wheel uses its own radius, so smaller wheels spin faster.
                UpdateWheelSpinning(spinItem, GetRPM(spinItem), deltaSec);
            }
        }

    }

    /// <summary>
    /// Moved to separate method for clarity
    /// </summary>
    /// <param name="inRange"></param>
    private void OnInCameraRangeChanged(bool inRange)
    {
        // Hides the scrolling object while a remote machine is out of camera range.
        trackScroll.scrollingObject.SetActive(inRange);
    }

    /// <summary>
    /// Update the specified suspension item.
    /// </summary>
    /// <param name='suspension'>
    /// Suspension.
    /// </param>
    /// 
    /// <param name='dT'>
    /// @deltaTime
    /// </param>
    private void UpdateSuspension(TrackSuspensionItem suspension, float dT, float gravityMultiplier)
    {
        // Each item overwrites isGrounded, so after the loop it holds the last item's result only.
        isGrounded = Physics.Raycast(suspension.raycastingObj.position, -suspension.raycastingObj.up, out _raycastHit, suspension.raycastDist, _raycastLayer);

		if (suspension.transform != null) {
			// work out desired position
			float distance;
			if(isGrounded) {
				distance = _raycastHit.distance;
            } else {
				// No hit: the wheel drops to full extension.
				distance = suspension.raycastDist;
            }

            distance *= gravityMultiplier;

			Vector3 originalPos;
			Vector3 locationPos;
			Vector3 downDirection;
			Vector3 desiredPos;

			originalPos = suspension.transform.position;
            locationPos = suspension.raycastingObj.position;
			// The offset is applied along the track's -right axis, not along the ray's -up.
			downDirection = -T.right;
            
			desiredPos = locationPos + (downDirection * distance);

			// tween towards position
			if (originalPos.y > desiredPos.y) {
                // Dropping toward a lower target moves at about 1.33 units/s, rising at 2.5
                // units/s; at dT 0.02 that is 0.027 and 0.05.
                suspension.transform.position = Vector3.MoveTowards(suspension.transform.position, desiredPos, 1.33336f * dT);
			} else {
                suspension.transform.position = Vector3.MoveTowards(suspension.transform.position, desiredPos, 2.5000498f * dT);
			}

            suspension.GraphicsTick(dT);
        }
	}

	/// <summary>
	/// Update the track scrolling(uv)
	/// </summary>
    /// <param name='dT'>
    /// @deltaTime
    /// </param>
	private void UpdateTrackScrolling(float dT) {
		// No wheels means no RPM; this also keeps the remote radius average from dividing by zero.
		if (trackScroll.wheels.Length == 0)
			return;

		// Calculate current RPM
		CalculateRPM();
        
        float averageRPM = rpm;
		
        // With numberFramesToAvg at 0 or below the queue is never filled, so GetAverageRPM returns
        // 0.
        if (trackScroll.numberFramesToAvg > 0) {
			// add current RPM to all past RPM's
			trackScroll.pastRPM.Enqueue(rpm);

            // if too many past RPM's, dequeue them
            while (trackScroll.pastRPM.Count > trackScroll.numberFramesToAvg) {
                // Keeps only the newest numberFramesToAvg values.
                trackScroll.pastRPM.Dequeue();
            }

            //  Calculate average RPM
			averageRPM = 0f;
			foreach (float indRPM in trackScroll.pastRPM) {
				float testRPM = indRPM;
				averageRPM += testRPM;
			}
			averageRPM /= trackScroll.pastRPM.Count;
		}

		// convert RPM to scroll amount
		float scrollAmount = averageRPM * trackScroll.scrollScale * TimeC.deltaTime / 60f * ROTATION_SPEED_MULT;

		// keep track of amt scrolled
		if (trackScroll.isInverted) {
			// Example: 60 RPM, scale 1 and a 0.02 s frame add about 0.013 to the offset; inverted
			// tracks scroll the other way.
			trackScroll.scrollAmount -= scrollAmount;
        } else {
			trackScroll.scrollAmount += scrollAmount;
        }

		// update material
		trackScroll.scrollingMaterial.mainTextureOffset = new Vector2(0, trackScroll.scrollAmount);
	}

	/// <summary>
	/// Update the wheel spin item.
    /// Called from LateTick, after the machine's rigidbody has moved.
    /// </summary>
    /// <param name='spinItem'>
    /// Spin item.
    /// </param>
    private void UpdateWheelSpinning(WheelSpinItem spinItem, float rpm, float deltaSec)
    {
        //RPM threshold
        if (Mathf.Abs(rpm) > 0.1f) {
            // Random ±2% jitter per call. Example: 60 RPM, scroll scale 1, deltaSec 0.02 turns
            // about 4.8 degrees before the size and spin scales.
            float spinAmount = rpm * UnityEngine.Random.Range(0.98f, 1.02f) * trackScroll.scrollScale * 360f * deltaSec / 60f * ROTATION_SPEED_MULT;
            spinAmount *= spinItem.sizeScale * spinItem.spinScale;
			spinItem.spinningTransform.Rotate(spinItem.axis, spinAmount, Space.Self);
		}
	}

    /// <summary>
    /// Update current RPM.
    /// </summary>
    private void CalculateRPM()
    {
        // if this is a local player, use colliders
        if (!isRemotePlayer)
        {
            // set up temp RPM
            rpm = float.MaxValue;

            // reset cached max rpm
            maxRPM = 0;

            // loop through wheel colliders to find min RPM
            for (int i = 0; i < trackScroll.wheels.Length; i++)
            {
                // rpm keeps the sign of the slowest wheel and maxRPM the largest absolute value;
                // the caller ensures at least one wheel, so rpm never stays at MaxValue.
                WheelCollider wheel = trackScroll.wheels[i];
                float absoluteValue = Mathf.Abs(wheel.rpm);
                if (absoluteValue < Mathf.Abs(rpm))
                    rpm = wheel.rpm;

                if (absoluteValue > maxRPM)
                    maxRPM = absoluteValue;
            }

            return;
        }

        // if this is a remote player (incl bots), calculate RPM from speed
        // this may not be exact, but could be ok depending on expectations

        // calculate total avg radius
        float totalRadius = 0f;

        //  avg wheel size
        for (int i = 0; i < trackScroll.wheels.Length; i++)
        {
            totalRadius += trackScroll.wheels[i].radius;
        }
        // Example: radius 0.5 gives a circumference of about 3.14 m, so 3.14 m/s is 60 RPM.
        totalRadius /= trackScroll.wheels.Length;

        //  Calculate wheel rotation spin
        float wheelRotationSpin = _remoteSpeed / (totalRadius * Mathf.PI * 2f);

        //  Calculate RPM
        rpm = 60f * wheelRotationSpin;

        //  maybe maxRPM needs a change here, it is only used in the sound
        maxRPM = Mathf.Abs(rpm);
    }

    /// <summary>
    /// remote player only calculated from tank speed
    /// </summary>
    private float GetRPM(WheelSpinItem spinItem)
    {
        // Local wheels use their collider RPM directly.
        if (!isRemotePlayer)
            return spinItem.wheel.rpm;

        // calculate total avg radius
        //  This might not be an exact method to  use this
        float radius = spinItem.wheel.radius;

        //  Calculate wheel rotation spin
        //  remote speed is meters / second used to convert to rotation spin /sec
        float wheelRotationSpin = _remoteSpeed / (radius * Mathf.PI * 2f);

        //  Calculate RPM
        return 60f * wheelRotationSpin;
    }

    /// <summary>
    /// local player only, average from cached RPM values
    /// </summary>
    /// <returns></returns>
    private float GetAverageRPM()
    {
        if (!isRemotePlayer)
        {
            // Averages the same window the scrolling uses.
            int numFrames = trackScroll.pastRPM.Count;

            //Reduce GC
            if (numFrames == 0)
                return 0;

            float totalRPM = 0;
            foreach (float rpmValue in trackScroll.pastRPM)
                totalRPM += rpmValue;

            return totalRPM / numFrames;
        }

        return 0;       // Remote tanks are calculating differently
    }

    /// <summary>
    /// re-initiate scrolling to find children with renderers
    /// </summary>
    /// <param name="isEnemy"></param>
    /// <param name="teamId"></param>
    public void OnMachineRecoloured(bool isEnemy, int teamId)
    {
        trackScroll.InitScrolling(T);
    }
    
    /// <summary>
    /// Chops off Init for performance. Called from TickableRoot
    /// </summary>
    /// <param name="preloadedMachine"></param>
    /// <param name="helper"></param>
    internal static void UpdateTrackGraphics(PreloadedMachine preloadedMachine, CameraHelper helper)
    {
        // Only tracks under the first rigidbody are initialised here.
        var tgs = preloadedMachine.rbData[0].rigidBody.GetComponentsInChildren<TankTrackGraphics>();

        foreach (var tg in tgs)
        {
            tg.Initialise(preloadedMachine.drivingSeat, preloadedMachine.rbData[0].rigidBody, helper);
        }
    }

    //  driving seat right is used to determine the direction of the remote machine
    internal void Initialise(Transform drivingSeat, Rigidbody rb, CameraHelper camHelper)
    {
        T = base.transform;
        _prevPos = T.position;
        _rb = rb;
        _cameraHelper = camHelper;
        _drivingSeat = drivingSeat;
        // True when the track's up points against the seat's right; remote speed is then negated.
        _oppositeDrivingSeat = Vector3.Dot(T.up, _drivingSeat.right) < 0f;
    }
}
