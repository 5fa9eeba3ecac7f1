/// <summary>
/// Once disabled, joins late ticking and counts deltaSec down from delay, then recycles itself,
/// which also removes it from late ticking.
/// </summary>
internal class AutoRecycleBehaviourWithDelay : AutoRecycleBehaviour, Framework.Tick.ILateTickable, IDontInject
{
	public float delay = 1f;

	private float _cooldown;

	public void LateTick(float deltaSec)
	{
		_cooldown -= deltaSec;
		if (_cooldown <= 0f)
		{
			Recycle();
		}
	}

	protected override void OnDisable()
	{
		_cooldown = delay;
		TickBehaviour.Instance.AddLate(this);
	}

	protected override void Recycle()
	{
		base.Recycle();
		TickBehaviour.Instance.RemoveLate(this);
	}
}
