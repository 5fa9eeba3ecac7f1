using System;
using UnityEngine;

/// <summary>
/// Integer grid coordinates, signed and unbounded (grid offsets, bounds, tech tree cells).
/// </summary>
public struct Int3 : IEquatable<Int3>
{
	public static readonly Int3 zero = new Int3(0, 0, 0);
	public static readonly Int3 one = new Int3(1, 1, 1);

	public int x;
	public int y;
	public int z;

	public Int3(int x, int y, int z)
	{
		this.x = x;
		this.y = y;
		this.z = z;
	}

	public Int3(Byte3 value)
		: this(value.x, value.y, value.z)
	{
	}

	public Int3(Vector3 value)
		: this(Mathf.RoundToInt(value.x), Mathf.RoundToInt(value.y), Mathf.RoundToInt(value.z))
	{
	}

	public int this[int index]
	{
		get
		{
			switch (index)
			{
				case 0: return x;
				case 1: return y;
				case 2: return z;
				default: throw new IndexOutOfRangeException("Int3 index " + index);
			}
		}
		set
		{
			switch (index)
			{
				case 0: x = value; break;
				case 1: y = value; break;
				case 2: z = value; break;
				default: throw new IndexOutOfRangeException("Int3 index " + index);
			}
		}
	}

	public Vector3 ToVector3()
	{
		return new Vector3(x, y, z);
	}

	public static explicit operator Int3(Byte3 value)
	{
		return new Int3(value);
	}

	public static Int3 operator +(Int3 a, Int3 b)
	{
		return new Int3(a.x + b.x, a.y + b.y, a.z + b.z);
	}

	public static Int3 operator -(Int3 a, Int3 b)
	{
		return new Int3(a.x - b.x, a.y - b.y, a.z - b.z);
	}

	public static Int3 operator -(Int3 a)
	{
		return new Int3(-a.x, -a.y, -a.z);
	}

	public static Int3 operator *(Int3 a, int b)
	{
		return new Int3(a.x * b, a.y * b, a.z * b);
	}

	public static Int3 operator /(Int3 a, int b)
	{
		return new Int3(a.x / b, a.y / b, a.z / b);
	}

	public static bool operator ==(Int3 a, Int3 b)
	{
		return a.x == b.x && a.y == b.y && a.z == b.z;
	}

	public static bool operator !=(Int3 a, Int3 b)
	{
		return !(a == b);
	}

	public bool Equals(Int3 other)
	{
		return this == other;
	}

	public override bool Equals(object obj)
	{
		return obj is Int3 && this == (Int3)obj;
	}

	public override int GetHashCode()
	{
		return x ^ (y << 10) ^ (z << 20);
	}

	public override string ToString()
	{
		return string.Format("({0}, {1}, {2})", x, y, z);
	}
}
