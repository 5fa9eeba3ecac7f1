/*
 * Deactivates its game object once life seconds of late ticks have passed since it was last
 * enabled, and stays registered with the shared tick behaviour only while enabled.
 */
using Framework.Tick;
using UnityEngine;

public sealed class DisableAfterTime : MonoBehaviour, ILateTickable
{

	private void Start()
	{
		this._remainingTime = this.life;
	}

	private void OnEnable()
	{
		this._remainingTime = this.life;
		if (TickBehaviour.Instance != null)
		{
			TickBehaviour.Instance.AddLate(this);
		}
	}

	private void OnDisable()
	{
		if (TickBehaviour.Instance != null)
		{
			TickBehaviour.Instance.RemoveLate(this);
		}
	}

	public void LateTick(float deltaSec)
	{
		this._remainingTime -= deltaSec;
		if (this._remainingTime <= 0f)
		{
			// This raises OnDisable, which ends the ticks.
			base.gameObject.SetActive(false);
		}
	}

	public float life;

	private float _remainingTime;
}
