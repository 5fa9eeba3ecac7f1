/*
 * Case-insensitive string extensions using invariant-culture comparison. Calling them on a null s
 * throws, as any instance call on null would.
 */
using System;
using UnityEngine;

public static class StringUtil
{
	public static bool StartsWithIgnoreCase(this string s, string value)
	{
		return s.StartsWith(value, StringComparison.InvariantCultureIgnoreCase);
	}

	public static bool EndsWithIgnoreCase(this string s, string value)
	{
		return s.EndsWith(value, StringComparison.InvariantCultureIgnoreCase);
	}

	public static bool EqualsIgnoreCase(this string s, string value)
	{
		return s.Equals(value, StringComparison.InvariantCultureIgnoreCase);
	}
}
