/// <summary>
/// Abstract base giving subclasses an overridable update interval, 0.1 by default.
/// </summary>
internal abstract class MeterManagerBase
{
	protected virtual float updateInterval => 0.1f;
}
