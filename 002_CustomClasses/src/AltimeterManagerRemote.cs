/// <summary>
/// Subclass of the altimeter manager base whose only change is an update interval of 3.
/// </summary>
internal class AltimeterManagerRemote : AltimeterManagerBase
{
	protected override float updateInterval => 3f;
}
