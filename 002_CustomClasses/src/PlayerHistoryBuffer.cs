/// <summary>
/// A ring of the last states received for a player. Every slot starts as an empty frame (time
/// stamp -1); Flush writes the next slot, wrapping round over the oldest.
/// </summary>
public sealed class PlayerHistoryBuffer<T> where T : PlayerHistoryFrame, new()
{
	readonly T[] _states;
	int _writingState;

	public PlayerHistoryBuffer(int size)
	{
		_states = new T[size];
		for (int i = 0; i < size; i++)
			_states[i] = new T();
	}

	public void Flush(T state)
	{
		_states[_writingState] = state;
		_writingState = (_writingState + 1) % _states.Length;
	}

	public T GetState(int index)
	{
		return _states[index];
	}

	public int GetStateCount()
	{
		return _states.Length;
	}

	/// <summary>
	/// The slot the next Flush writes.
	/// </summary>
	public int GetWritingState()
	{
		return _writingState;
	}
}
