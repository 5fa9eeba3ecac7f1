/// <summary>
/// Packs ids into one int with shifts: pid from bit 12, type at bit 9, mid below. For example, pid
/// 2, type 1, mid 5 gives 8192|512|5 = 8709.
/// </summary>
internal static class LookupKey
{

	private const int TYPE_SPACE = 3;

	private const int MID_SPACE = 9;

	internal static int GetCombinedKey( TargetType type, int pid, int mid )
	{
		return ( pid << 12 ) | ( (int)type << MID_SPACE ) | mid;
	}

	internal static int GetCombinedKeyPlayer( int pid, int mid )
	{
		return ( pid << 12 ) | mid;
	}

	internal static int GetPlayerKey( TargetType type, int pid )
	{
		return ( pid << TYPE_SPACE ) | (int)type;
	}
}
