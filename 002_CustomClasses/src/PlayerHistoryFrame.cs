/// <summary>
/// Base class for history frames; timeStamp holds -1 until a caller assigns a time.
/// </summary>
public class PlayerHistoryFrame
{
	public float timeStamp = -1f;
}
