using Svelto.DataStructures;
using UnityEngine;

/// <summary>
/// One placed cube of a machine: its type data, grid cell, rotation, and its health and shields as
/// damage and healing change them.
/// </summary>
public sealed class InstantiatedCube
{
	/// <summary>
	/// How the cube was placed in the garage, so an undo or a move can place it again the same way.
	/// </summary>
	public sealed class MothershipUndoData
	{
		public CubeFace cubeUpDirection;
		public int cubeRotationAmount;
	}

	public readonly PersistentCubeData persistentCubeData;
	public Byte3 gridPos;
	public byte rotationIndex;

	public int totalHealth;
	public int health;
	public int maxShields;
	public int shields;
	public bool hasShield;

	/// <summary>
	/// Damage sent for this cube that the server has not confirmed yet.
	/// </summary>
	public int pendingDamage;
	public int lastDamageApplied;
	public int lastShieldDamageApplied;
	public int healingAmount;

	public float mass = 1f;
	public Vector3 comOffset;

	public Color colour = Color.white;
	public FasterList<Byte3> boundsOccupiedCells = new FasterList<Byte3>();
	public MothershipUndoData mothershipUndoData = new MothershipUndoData();
	public CubeNodeInstance cubeNodeInstance;

	public InstantiatedCube(PersistentCubeData persistentCubeData, Byte3 gridPos, byte rotationIndex)
	{
		this.persistentCubeData = persistentCubeData;
		this.gridPos = gridPos;
		this.rotationIndex = rotationIndex;

		totalHealth = (int)persistentCubeData.health;
		health = totalHealth;
		maxShields = (int)persistentCubeData.shields;
		shields = maxShields;
		hasShield = shields > 0;
	}

	/// <summary>
	/// A cube read off an existing machine object, at the cell that object sits in.
	/// </summary>
	public InstantiatedCube(CubeInstance cube, PersistentCubeData persistentCubeData, Int3 gridPos, byte rotationIndex)
		: this(persistentCubeData, (Byte3)gridPos, rotationIndex)
	{
		mass = cube.mass;
		comOffset = cube.comOffset;
	}

	public CubeTypeID CubeType
	{
		get { return persistentCubeData.cubeType; }
	}

	public bool isDestroyed
	{
		get { return health <= 0; }
	}
}
