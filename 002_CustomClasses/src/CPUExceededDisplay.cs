/// <summary>
/// Bound for the CPU-exceeded warning in the editor; it has no state of its own.
/// </summary>
internal sealed class CPUExceededDisplay
{
}
