using Framework.Tick;
using Simulation;
using Svelto.IoC;

/// <summary>
/// Counts the battle time the server sent down to zero between its updates, and shows it on the
/// timer views once started.
/// </summary>
internal sealed class GameTimerUpdaterClient : ITickable
{
	[Inject(true)]
	internal GameTimerPresenter gameTimerPresenter { private get; set; }

	bool _running;
	float _timeLeft;

	public void Start()
	{
		_running = true;
	}

	public void SetCurrentTime(float seconds)
	{
		_timeLeft = seconds;
		gameTimerPresenter.SetTime(_timeLeft);
	}

	public void Tick(float deltaSec)
	{
		if (!_running || _timeLeft <= 0f)
			return;

		_timeLeft = UnityEngine.Mathf.Max(0f, _timeLeft - deltaSec);
		gameTimerPresenter.SetTime(_timeLeft);
	}
}
