using System.Globalization;

/// <summary>
/// Numbers as the UI shows them, with a space between each group of thousands: 1 234 567.
/// </summary>
public static class TextFormattingUtility
{
	static readonly NumberFormatInfo SPACING_FORMAT = BuildSpacingFormat();

	public static string ToStringWithSpacing(this int value)
	{
		return value.ToString("N0", SPACING_FORMAT);
	}

	public static string ToStringWithSpacing(this uint value)
	{
		return value.ToString("N0", SPACING_FORMAT);
	}

	public static string ToStringWithSpacing(this long value)
	{
		return value.ToString("N0", SPACING_FORMAT);
	}

	public static string ToStringWithSpacing(this ulong value)
	{
		return value.ToString("N0", SPACING_FORMAT);
	}

	static NumberFormatInfo BuildSpacingFormat()
	{
		NumberFormatInfo format = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
		format.NumberGroupSeparator = " ";
		return format;
	}
}
