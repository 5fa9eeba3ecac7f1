/// <summary>
/// The fire-rate history of one weapon: room for the last numToAverage shot times.
/// </summary>
internal sealed class TimestampAverager
{
	readonly float[] _timestamps;

	public TimestampAverager(int numToAverage)
	{
		_timestamps = new float[numToAverage];
	}
}
