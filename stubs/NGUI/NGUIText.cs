// Stand-in for NGUI's NGUIText: strips [..] markup (colour codes, [b], [sup], [-] ...) from text.
using System.Text.RegularExpressions;

public static class NGUIText
{
	public static string StripSymbols(string text)
	{
		return text == null ? null : Regex.Replace(text, @"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[a-zA-Z]+)\]", "");
	}
}
