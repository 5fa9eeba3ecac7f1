/// <summary>
/// Last-use timestamp; the -100 default makes it start as long unused.
/// </summary>
internal class ARBlinkData
{
	public float timeLastUsed = -100f;

	public float GetTimeSinceLastUse()
	{
		return TimeC.time - timeLastUsed;
	}
}
