namespace Utility
{
	/// <summary>
	/// Booleans stored as one byte: 1 for true, 0 for false; any non-zero byte reads as true.
	/// </summary>
	public static class ByteBoolExtensions
	{
		public static byte ToByte(this bool value)
		{
			return value ? (byte)1 : (byte)0;
		}

		public static bool ToBoolean(this byte value)
		{
			return value != 0;
		}
	}
}
