using System.Globalization;

/// <summary>
/// "text {0}".FormatWith(value) as a shorter string.Format.
/// </summary>
public static class StringFormatExtensions
{
	public static string FormatWith(this string format, params object[] args)
	{
		return string.Format(CultureInfo.InvariantCulture, format, args);
	}
}
