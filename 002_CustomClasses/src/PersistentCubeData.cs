using System;

/// <summary>
/// The per-type data of a cube that every placed cube of that type shares: categories, stats,
/// faces and mirroring.
/// </summary>
[Serializable]
public class PersistentCubeData
{
	public CubeTypeID cubeType;
	public CubeCategory category;
	public CubeCategory inventoryCategory;
	public CubeCategory damageCategory;
	public WeaponCategory weaponCategory;
	public int sorting;

	public uint cpuRating;
	public uint health;
	public uint shields;
	public float healRate;
	public uint robotRating;
	public float resistivity;
	public float barrierProtection;

	public bool canRotate = true;
	public CubeFaces selectableFaces;
	public CubeFaces occludingFaces;

	/// <summary>
	/// 0 keeps the cube out of mesh batching; any other value is the batch it joins (0xFF for chassis).
	/// </summary>
	public byte batchingData;
	/// <summary>
	/// False when a cube's game object must not be shared between placed cubes.
	/// </summary>
	public bool isGoReused = true;

	public string mirrorCubeId;
	public int initialMirrorRotation;
	public int initialMirrorZOffset;

	public bool DoBatching
	{
		get { return batchingData != 0; }
	}
}
