using UnityEngine;

/// <summary>
/// Packs floats, vectors and rotations into shorts and bytes for the network and replay formats.
/// Each compression type has a fixed range; values outside it are clamped.
/// </summary>
public static class DataCompressor
{
	public enum CompressionType
	{
		MachinePosition,
		MachineRotation,
		MachineTarget,
		NetworkForce,
		EulerRotation,
		FireMissRange,
		NumberBaseSegments,
		ReplayMachineVelocity,
		ReplayMouseX,
		ReplayMouseY,
		ReplayMouseX_Old,
		ReplayMouseY_Old,
		ReplayPositionY,
	}

	public struct V3Compressed
	{
		public short x;
		public short y;
		public short z;

		public V3Compressed(short x, short y, short z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	/// <summary>
	/// The x, y and z of a unit quaternion; w is rebuilt from them and is never negative.
	/// </summary>
	public struct Q3Compressed
	{
		public short x;
		public short y;
		public short z;

		public Q3Compressed(short x, short y, short z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	static float GetRange(CompressionType type)
	{
		switch (type)
		{
			case CompressionType.MachinePosition:
				return 2048f;
			case CompressionType.MachineRotation:
				return 1f;
			case CompressionType.MachineTarget:
				return 256f;
			case CompressionType.NetworkForce:
				return 32768f;
			case CompressionType.EulerRotation:
				return 360f;
			case CompressionType.FireMissRange:
				return 4096f;
			case CompressionType.NumberBaseSegments:
				return 255f;
			case CompressionType.ReplayMachineVelocity:
				return 512f;
			case CompressionType.ReplayMouseX:
				return 360f;
			case CompressionType.ReplayMouseY:
				return 180f;
			case CompressionType.ReplayMouseX_Old:
				return 180f;
			case CompressionType.ReplayMouseY_Old:
				return 90f;
			case CompressionType.ReplayPositionY:
				return 1024f;
			default:
				return 1f;
		}
	}

	public static short CompressFloat(float value, CompressionType type)
	{
		return (short)Mathf.RoundToInt(Mathf.Clamp(value / GetRange(type), -1f, 1f) * short.MaxValue);
	}

	public static float DecompressFloat(short value, CompressionType type)
	{
		return value / (float)short.MaxValue * GetRange(type);
	}

	public static float DecompressFloatAsUnsigned(ushort value, CompressionType type)
	{
		return value / (float)ushort.MaxValue * GetRange(type);
	}

	public static byte CompressFloatAsByte(float value, CompressionType type)
	{
		return (byte)Mathf.RoundToInt(Mathf.Clamp01(value / GetRange(type)) * byte.MaxValue);
	}

	public static float DecompressFloatAsByte(byte value, CompressionType type)
	{
		return value / (float)byte.MaxValue * GetRange(type);
	}

	public static sbyte CompressFloatAsSignedByte(float value, CompressionType type)
	{
		return (sbyte)Mathf.RoundToInt(Mathf.Clamp(value / GetRange(type), -1f, 1f) * sbyte.MaxValue);
	}

	public static float DecompressFloatAsSignedByte(sbyte value, CompressionType type)
	{
		return value / (float)sbyte.MaxValue * GetRange(type);
	}

	public static V3Compressed CompressVector3(Vector3 value, CompressionType type)
	{
		return new V3Compressed(CompressFloat(value.x, type), CompressFloat(value.y, type), CompressFloat(value.z, type));
	}

	public static Vector3 DecompressVector3(V3Compressed value, CompressionType type)
	{
		return new Vector3(DecompressFloat(value.x, type), DecompressFloat(value.y, type), DecompressFloat(value.z, type));
	}

	public static V3Compressed CompressPosition(Vector3 position, CompressionType type)
	{
		return CompressVector3(position, type);
	}

	public static Vector3 DecompressPosition(V3Compressed position, CompressionType type)
	{
		return DecompressVector3(position, type);
	}

	public static Q3Compressed CompressQuaternion(Quaternion rotation, CompressionType type)
	{
		float length = Mathf.Sqrt(rotation.x * rotation.x + rotation.y * rotation.y + rotation.z * rotation.z + rotation.w * rotation.w);
		float sign = rotation.w < 0f ? -1f : 1f;
		float scale = length > 0f ? sign / length : 0f;
		return new Q3Compressed(CompressFloat(rotation.x * scale, type), CompressFloat(rotation.y * scale, type), CompressFloat(rotation.z * scale, type));
	}

	public static Quaternion DecompressQuaternion(Q3Compressed rotation, CompressionType type)
	{
		float x = DecompressFloat(rotation.x, type);
		float y = DecompressFloat(rotation.y, type);
		float z = DecompressFloat(rotation.z, type);
		float w = Mathf.Sqrt(Mathf.Max(0f, 1f - x * x - y * y - z * z));
		return new Quaternion(x, y, z, w);
	}
}
