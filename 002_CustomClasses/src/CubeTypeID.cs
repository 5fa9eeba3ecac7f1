/*
 * Wraps a uint cube type id in a value type that compares equal to other ids and to raw uint
 * values. It converts implicitly from uint and explicitly back, and it hashes as the id's bits
 * reinterpreted as an int.
 */
using System;

public struct CubeTypeID : IEquatable<CubeTypeID>, IEquatable<uint>
{
    public const uint DEFAULT_CUBE_ID = 2295832800u;

    public uint ID;

    public CubeTypeID(uint id)
    {
        ID = id;
    }

    public override int GetHashCode()
    {
        return (int)ID;
    }

    public override string ToString()
    {
        return ID.ToString();
    }

    public override bool Equals(object obj)
    {
        try
        {
            // A boxed value of any other type, including a boxed uint, fails the unboxing cast and
            // lands in the catch, so it compares unequal.
            return obj != null && ((CubeTypeID)obj).ID == ID;
        }
        catch
        {
            return false;
        }
    }

    public bool Equals(CubeTypeID other)
    {
        return ID == other.ID;
    }

    public bool Equals(uint other)
    {
        return ID == other;
    }

    public static bool operator ==(CubeTypeID a, CubeTypeID b)
    {
        return a.ID == b.ID;
    }

    public static bool operator ==(CubeTypeID a, uint b)
    {
        return a.ID == b;
    }

    public static bool operator !=(CubeTypeID a, CubeTypeID b)
    {
        return a.ID != b.ID;
    }

    public static bool operator !=(CubeTypeID a, uint b)
    {
        return a.ID != b;
    }

    public static implicit operator CubeTypeID(uint id)
    {
        return new CubeTypeID(id);
    }

    public static explicit operator uint(CubeTypeID id)
    {
        return id.ID;
    }
}
