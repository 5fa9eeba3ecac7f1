using UnityEngine;

/// <summary>
/// One cube of a saved robot: its type, grid cell and rotation index. The static helpers convert
/// the rotation index, face * 4 + quarter turns about the up axis, to and from a rotation.
/// </summary>
public sealed class CubeData
{
	public const int ROTATION_COUNT = 24;

	static readonly Quaternion[] _rotations = BuildRotations();

	public uint iID;
	public Byte3 gridLocation;
	public byte rotationIndex;

	public CubeData(uint iID, Byte3 gridLocation, byte rotationIndex)
	{
		this.iID = iID;
		this.gridLocation = gridLocation;
		this.rotationIndex = rotationIndex;
	}

	/// <summary>
	/// An index outside 0-23 gives no rotation.
	/// </summary>
	public static Quaternion IndexToQuat(int index)
	{
		if (index < 0 || index >= ROTATION_COUNT)
			return Quaternion.identity;

		return _rotations[index];
	}

	public static Quaternion IndexToQuatUnsafe(int index)
	{
		return _rotations[index];
	}

	/// <summary>
	/// The index of the cube rotation nearest to the given one.
	/// </summary>
	public static byte QuatToIndex(Quaternion rotation)
	{
		int best = 0;
		float bestDot = -1f;
		for (int i = 0; i < ROTATION_COUNT; i++)
		{
			float dot = Mathf.Abs(Quaternion.Dot(rotation, _rotations[i]));
			if (dot > bestDot)
			{
				bestDot = dot;
				best = i;
			}
		}
		return (byte)best;
	}

	static Quaternion[] BuildRotations()
	{
		// Turns the up axis onto each face, in CubeFace order: Up, Down, Front, Back, Right, Left.
		Quaternion[] faces =
		{
			Quaternion.identity,
			Quaternion.AngleAxis(180f, Vector3.forward),
			Quaternion.AngleAxis(90f, Vector3.right),
			Quaternion.AngleAxis(-90f, Vector3.right),
			Quaternion.AngleAxis(-90f, Vector3.forward),
			Quaternion.AngleAxis(90f, Vector3.forward),
		};

		Quaternion[] rotations = new Quaternion[ROTATION_COUNT];
		for (int face = 0; face < faces.Length; face++)
		{
			for (int turn = 0; turn < 4; turn++)
				rotations[face * 4 + turn] = faces[face] * Quaternion.AngleAxis(turn * 90f, Vector3.up);
		}
		return rotations;
	}
}
