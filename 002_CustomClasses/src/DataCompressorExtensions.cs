/// <summary>
/// Reads compressed values straight off a reader call, e.g. reader.ReadInt16().DecompressFloat(type).
/// </summary>
public static class DataCompressorExtensions
{
	public static float DecompressFloat(this short value, DataCompressor.CompressionType type)
	{
		return DataCompressor.DecompressFloat(value, type);
	}

	public static float DecompressFloatAsUnsigned(this ushort value, DataCompressor.CompressionType type)
	{
		return DataCompressor.DecompressFloatAsUnsigned(value, type);
	}

	public static float DecompressFloatAsByte(this byte value, DataCompressor.CompressionType type)
	{
		return DataCompressor.DecompressFloatAsByte(value, type);
	}

	public static UnityEngine.Vector3 DecompressPosition(this DataCompressor.V3Compressed value, DataCompressor.CompressionType type)
	{
		return DataCompressor.DecompressPosition(value, type);
	}
}
