/*
 * Animates hover blade visuals from the CubeHoverBlade on the same object, whose RB must be set
 * because every tick reads it. While enabled it is registered with TickBehaviour, and each tick
 * tilts the orientation transform toward the blade's force (local) or recent motion (remote). Each
 * tick also places the dust effect on the ground below and spins the blade. Beyond 300 units from
 * the camera it updates only every 60th frame, and spin is applied less often the farther away the
 * blade is.
 */
using System.Collections.Generic;

using UnityEngine;

using Framework.Tick;

public sealed class CubeHoverBladeGFX :
	MonoBehaviour,
	IDisableOffScreen,
	IRemoteMultiplayer,
	ITickable,
	IGetDistanceFromCamera
{
	public Transform spinBladeT;

	public float minSpinSpeed;

	public float spinSpeedMultiplier;

	public Vector3 spinAxis;

	public Transform orientationT;

	public float bladeMoveAmount;

	public float bladeMoveSpeed;

	public Transform dustT;

	public ParticleSystem[] particleSystems;

	/// <summary>
	/// Up to four recent thrust positions, used only for remote blades.
	/// </summary>
	private List<Vector3> _prevThrustPos = new List<Vector3>();

	private CubeHoverBlade _cubeHoverBlade;

	private Vector3 _orientationOffset;

	private Vector3 _thrustPos;

	private bool _destroyed;

	/// <summary>
	/// Start of the 2 s tilt fade-in and the 1.5 s spin ramp.
	/// </summary>
	private float _startTime;

	private bool _prevIsKinematic;

	/// <summary>
	/// Time accumulated since the last spin, so a sparse spin still turns by the full elapsed time.
	/// </summary>
	private float _bladeSpinTimer;

	public bool isRemotePlayer
	{
		private get;
		set;
	}

	public float distanceFromCamera
	{
		private get;
		set;
	}

	private void Start()
	{
		this._startTime = TimeC.timeSinceLevelLoad;
		this._cubeHoverBlade = base.GetComponent<CubeHoverBlade>();
	}

	private void OnEnable()
	{
		this._startTime = TimeC.timeSinceLevelLoad;
		TickBehaviour.Instance.Add(this);
	}

	private void OnDisable()
	{
		this._bladeSpinTimer = 0f;
		TickBehaviour.Instance.Remove(this);
	}

	public void Tick(float deltaSec)
	{
		if (this._destroyed)
		{
			return;
		}
		// Switching kinematic state restarts both ramps.
		if (this._cubeHoverBlade.RB.isKinematic != this._prevIsKinematic)
		{
			this._startTime = TimeC.timeSinceLevelLoad;
			this._prevIsKinematic = this._cubeHoverBlade.RB.isKinematic;
		}
		if (this.distanceFromCamera < 300f || TimeC.framesSinceSceneStart % 60 == 0)
		{
			this._bladeSpinTimer += deltaSec;
			this._thrustPos = this._cubeHoverBlade.thrustTransform.position;
			this.ProcessOrienatationOffset();
			this.SetupDustEffects();
			float num;
			// Spin interval by camera distance: at 120 units the blade turns at most every 0.05 s,
			// using the accumulated time.
			if (this.distanceFromCamera < 30f)
			{
				num = 0.0166666675f;
			}
			else if (this.distanceFromCamera < 100f)
			{
				num = 0.0333333351f;
			}
			else if (this.distanceFromCamera < 150f)
			{
				num = 0.05f;
			}
			else
			{
				num = 0.1f;
			}
			if (this._bladeSpinTimer > num)
			{
				this.SpinBlade(this._bladeSpinTimer);
				this._bladeSpinTimer = 0f;
			}
		}
	}

	private void ProcessOrienatationOffset()
	{
		// Tilt fades in from 0 to full over 2 s.
		float num = Mathf.Clamp01((TimeC.timeSinceLevelLoad - this._startTime) / 2f);
		if (!this.isRemotePlayer)
		{
			// The look point moves a bladeMoveSpeed fraction of the way toward the flattened force
			// direction each tick.
			Vector3 vector = this._cubeHoverBlade.GetCompositeForce().normalized * this.bladeMoveAmount;
			vector.y = 0f;
			Vector3 a = vector - this._orientationOffset;
			this._orientationOffset += a * this.bladeMoveSpeed;
			this._orientationOffset.y = 0f;
			Vector3 worldPosition = this.orientationT.position + Vector3.down * 0.5f + this._orientationOffset * num;
			this.orientationT.LookAt(worldPosition);
		}
		else
		{
			this._orientationOffset = Vector3.zero;
			if (this._prevThrustPos.Count > 0)
			{
				// Averages offsets from recent positions to the current one, which points back
				// along recent travel.
				for (int i = 0; i < this._prevThrustPos.Count; i++)
				{
					this._orientationOffset += this._prevThrustPos[i] - this._thrustPos;
				}
				this._orientationOffset /= (float)this._prevThrustPos.Count;
			}
			this._prevThrustPos.Add(this._thrustPos);
			if (this._prevThrustPos.Count > 4)
			{
				this._prevThrustPos.RemoveAt(0);
			}
			Vector3 worldPosition2 = this.orientationT.position + Vector3.down + this._orientationOffset * num;
			this.orientationT.LookAt(worldPosition2);
		}
	}

	private void SpinBlade(float deltaTime)
	{
		if (this._cubeHoverBlade.RB != null && !this._cubeHoverBlade.RB.isKinematic)
		{
			// Remote blades have no forces, so squared velocities plus 100 stand in for force
			// magnitude.
			float num = (!this.isRemotePlayer) ? this._cubeHoverBlade.GetCompositeForce().magnitude : (this._cubeHoverBlade.RB.velocity.sqrMagnitude + this._cubeHoverBlade.RB.angularVelocity.sqrMagnitude + 100f);
			float b = Mathf.Clamp((TimeC.timeSinceLevelLoad - this._startTime) / 1.5f, 0.2f, 1f);
			float d = (this.minSpinSpeed + num * this.spinSpeedMultiplier) * b * deltaTime;
			Vector3 eulers = this.spinAxis * d;
			this.spinBladeT.Rotate(eulers);
		}
	}

	private void SetupDustEffects()
	{
		RaycastHit raycastHit;
		Physics.Raycast(this._thrustPos, Vector3.down, out raycastHit, this._cubeHoverBlade.maxHoverHeight * 2f, this._cubeHoverBlade.raycastLayer);
		this.dustT.position = raycastHit.point;
		this.dustT.LookAt(this.dustT.position - raycastHit.normal);
		foreach (ParticleSystem particleSystem in this.particleSystems)
		{
			if (particleSystem != null)
			{
				Color startColor = particleSystem.startColor;
				float d = Vector3.Distance(this._thrustPos, raycastHit.point);
				// Dust alpha is 1 at ground contact and 0 at maxHoverHeight away: half that
				// distance gives 0.5.
				startColor.a = Mathf.Clamp01(1f - 1f / this._cubeHoverBlade.maxHoverHeight * d);
				particleSystem.startColor = startColor;
			}
		}
	}
}
