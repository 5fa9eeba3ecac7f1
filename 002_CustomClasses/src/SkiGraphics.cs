using UnityEngine;

public class SkiGraphics : MonoBehaviour, IDisableOffScreen, IRemoteMultiplayer, IGetDistanceFromCamera, Framework.Tick.ITickable
{
	// Nodes
	public Transform steeringNode;
	public Transform suspensionNode;
	public Transform suspensionHinge;
	
	public Transform compressedPosition;
	public Transform extendedPosition;

	public Transform raycastPoint;
	public float raycastOffset = 1.0f;
	public float raycastDist = 1.0f;
	public float raycastBackTrack = 0.2f;

	// Internal (private)
	WheelCollider _wheelCollider;
	Transform T;
	/// <summary>
	/// Clamped to [0.001, raycastDist]. The lower bound keeps the division in SetSuspensionHeight
	/// from dividing by zero when both end points coincide.
	/// </summary>
	float suspensionTravel;
	
	public bool isRemotePlayer {
		private get;
		set;
	}

	public float steerAngle {
		get;
		set;
	}

	public float distanceFromCamera {
		private get;
		set;
	}

	void Start ()
	{
		// Information from its type
		T = gameObject.GetComponent<Transform> ();
		
		// Information from self
		_wheelCollider = gameObject.GetComponentInChildren<WheelCollider> ();

		// Calculations:

		// Suspension Travel
		suspensionTravel = Mathf.Clamp(
			Mathf.Abs (Vector3.Dot (extendedPosition.position - compressedPosition.position, T.up)), 
			0.001f, this.raycastDist);
	}

	void OnEnable()
	{
		TickBehaviour.Instance.Add(this);
	}

	void OnDisable()
	{
		TickBehaviour.Instance.Remove(this);
	}

	public void Tick(float deltaSec)
	{
		// Wheels more than 90 units from the camera skip both the steering and the suspension
		// update.
		if(this.distanceFromCamera > 90f)
		{
			return;
		}

		RotateSteeringNode();

		if(isRemotePlayer)
		{
			// Remote riders refresh suspension only every third frame. Steering still updates
			// every tick.
			if(TimeC.framesSinceSceneStart % 3 == 0)
			{
				SetSuspensionHeight();
			}
		}
		else
		{
			SetSuspensionHeight();
		}
	}

	void RotateSteeringNode()
	{
		if(steeringNode != null)
		{
			if(!isRemotePlayer)	// Remote player get their wheel collider's steer angle set by the Rider.
			{
				steerAngle = _wheelCollider.steerAngle;
			}
			
			steeringNode.localRotation = Quaternion.AngleAxis (steerAngle, Vector3.up);
		}
	}

	/// <summary>
	/// Sets the height of the suspension to that of the snow below
	/// Two casts are performed to detect the angle of the beta ski to the snow
	/// The suspension node is then placed at an appropriate point either side of its travel
	/// The hinge node is the rotated toward the same angle as the snow (approximately)
	/// </summary>
	void SetSuspensionHeight ()
	{
		bool gotHit0, gotHit1;
		
		Vector3 up = T.up;
		Vector3 offset = T.forward * raycastOffset;

		Vector3 raycastStart = raycastPoint.position - raycastBackTrack * up;

		RaycastHit lineHit0, lineHit1;
		// The ray starts raycastBackTrack behind raycastPoint, so its length adds that back. The
		// backtrack is subtracted from the hit distance below, so distances are measured from
		// raycastPoint.
		gotHit0 = Physics.Raycast(raycastStart + offset, up, out lineHit0, raycastDist + raycastBackTrack, GameLayers.INTERACTIVE_ENVIRONMENT);
		gotHit1 = Physics.Raycast(raycastStart - offset, up, out lineHit1, raycastDist + raycastBackTrack, GameLayers.INTERACTIVE_ENVIRONMENT);

		// A ray that hits nothing leaves the ski fully extended at raycastDist.
		float distance0 = raycastDist;
		float distance1 = raycastDist;

		if(gotHit0)
		{
			distance0 = Mathf.Clamp(lineHit0.distance - raycastBackTrack, 0, raycastDist);
		}
		if(gotHit1)
		{
			distance1 = Mathf.Clamp(lineHit1.distance - raycastBackTrack, 0, raycastDist);
		}

		// Calculate Suspension Node
		float averageDistance = (distance0 + distance1) * 0.5f;
		// Example: distances 0.3 and 0.5 with travel 0.8 give an average of 0.4, so percentage is
		// 0.5 and the node sits halfway between compressed and extended.
		float percentage = Mathf.Clamp01(averageDistance / suspensionTravel);
		suspensionNode.position = (1.0f - percentage) * compressedPosition.position + percentage * extendedPosition.position;
		
		// Calculate Hinge Node
		float angleRadians = Mathf.Atan2(distance0 - distance1, 2.0f * raycastOffset);
		suspensionHinge.localRotation = Quaternion.AngleAxis(angleRadians * Mathf.Rad2Deg, Vector3.right);

		Debug.DrawRay(raycastPoint.position + offset, up * distance0, Color.green);
		Debug.DrawRay(raycastPoint.position - offset, up * distance1, Color.green);
	}
}
