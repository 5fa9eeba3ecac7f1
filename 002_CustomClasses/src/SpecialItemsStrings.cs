using System.Collections.Generic;

/// <summary>
/// Fills the special items' string table (name, sprite and mothership size per item, keyed
/// "<item id in hex>_<FIELD>") at garage start. The client ships no entries of its own, so the
/// table starts empty.
/// </summary>
internal static class SpecialItemsStrings
{
	public static void Init()
	{
		SpecialItemsStringTable.Instance.Init(new Dictionary<string, string>());
	}

	public static string Key(uint itemId, string field)
	{
		return itemId.ToString("X8") + "_" + field;
	}
}
