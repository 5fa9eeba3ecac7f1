/// <summary>
/// Names for the cursor modes as the input code reads them.
/// </summary>
public static class CursorModes
{
	public const Mode PointerLock = Mode.Lock;
}
