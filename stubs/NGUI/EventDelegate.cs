// Stand-in for NGUI's EventDelegate: wraps a callback for a UI event.
public class EventDelegate
{
	public delegate void Callback();

	readonly Callback _callback;

	public EventDelegate(Callback call)
	{
		_callback = call;
	}

	public void Execute()
	{
		if (_callback != null)
			_callback();
	}
}
