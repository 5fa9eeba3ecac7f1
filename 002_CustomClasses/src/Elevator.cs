/*
 * Drives a kinematic rigidbody back and forth between two points given in local space. Its
 * position is set from network time on each physics step, with a pause at each end.
 */
using UnityEngine;

internal class Elevator : MonoBehaviour, IDontInject
{
	private void Start()
	{
		this._stoppedWaitTimeHalf = this.stoppedWaitTime * 0.5f;
		this._totalCycleLength = this.moveTime + this.stoppedWaitTime;
		this.startPoint = base.transform.TransformPoint(this.startPoint);
		this.endPoint = base.transform.TransformPoint(this.endPoint);
		this.movingRB.isKinematic = true;
	}

	private void FixedUpdate()
	{
		float num = Mathf.PingPong((float)Simulation.NetworkTime.FloatTimeLerped, this._totalCycleLength);
		this.UpdateBasedOnTime(num);
	}

	private void UpdateBasedOnTime(float t)
	{
		// Example: moveTime 4 and stoppedWaitTime 2 give a cycle of 6 and an offset of 1. Lerp
		// clamps, so t 0–1 holds at startPoint and t 5–6 holds at endPoint.
		float num = t - this._stoppedWaitTimeHalf;
		this.SetPosition(Vector3.Lerp(this.startPoint, this.endPoint, num / this.moveTime));
	}

	private void SetPosition(Vector3 pos)
	{
		if (this._prevPos != pos)
		{
			this.movingRB.MovePosition(pos);
			this._prevPos = pos;
		}
	}

	[SerializeField]
	internal Vector3 startPoint;

	[SerializeField]
	internal Vector3 endPoint;

	[SerializeField]
	internal float moveTime;

	[SerializeField]
	internal float stoppedWaitTime;

	[SerializeField]
	private Rigidbody movingRB;

	private Vector3 _prevPos;

	private float _totalCycleLength;

	private float _stoppedWaitTimeHalf;
}
