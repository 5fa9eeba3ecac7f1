using System;

/// <summary>
/// A cube's cell on the machine grid; each axis runs 0-255.
/// </summary>
public struct Byte3 : IEquatable<Byte3>
{
	public static readonly Byte3 zero = new Byte3(0, 0, 0);
	public static readonly Byte3 MinValue = new Byte3(byte.MinValue, byte.MinValue, byte.MinValue);
	public static readonly Byte3 MaxValue = new Byte3(byte.MaxValue, byte.MaxValue, byte.MaxValue);

	public byte x;
	public byte y;
	public byte z;

	public Byte3(byte x, byte y, byte z)
	{
		this.x = x;
		this.y = y;
		this.z = z;
	}

	public Byte3(Int3 value)
		: this((byte)value.x, (byte)value.y, (byte)value.z)
	{
	}

	/// <summary>
	/// Packs the three axes into one key: x in the low byte, then y, then z.
	/// </summary>
	public static uint GridKey(byte x, byte y, byte z)
	{
		return (uint)(x | (y << 8) | (z << 16));
	}

	public static Byte3 KeyGrid(uint key)
	{
		return new Byte3((byte)key, (byte)(key >> 8), (byte)(key >> 16));
	}

	public uint GridKey()
	{
		return GridKey(x, y, z);
	}

	public static implicit operator Byte3(Int3 value)
	{
		return new Byte3(value);
	}

	public static bool operator ==(Byte3 a, Byte3 b)
	{
		return a.x == b.x && a.y == b.y && a.z == b.z;
	}

	public static bool operator !=(Byte3 a, Byte3 b)
	{
		return !(a == b);
	}

	public bool Equals(Byte3 other)
	{
		return this == other;
	}

	public override bool Equals(object obj)
	{
		return obj is Byte3 && this == (Byte3)obj;
	}

	public override int GetHashCode()
	{
		return (int)GridKey();
	}

	public override string ToString()
	{
		return string.Format("({0}, {1}, {2})", x, y, z);
	}
}
