/*
 * Network payload for one heal aura tick. It holds the healer, a tick counter, and, for each
 * healed player, the grid positions and heal amounts of that player's cubes. Serialise and
 * Deserialise must keep the same byte layout, so they change together.
 */
using System.Collections.Generic;
using System.IO;
using CustomClasses;
using CustomClasses.ReadWrite;

internal class HealAuraHealingDependency : NetworkEvents.NetworkDependency
{
	// [byte healerId][byte tick][byte targetCount] [byte targetId] [ushort cubeDataLen] (3bytes gridPos + 3bytes dmg) * cubeDataLen

	public int					healerId;
	public int					tick;
	public Dictionary<int, List<HitCubeInfo>>	healedCubesPerPlayer	= null;
	
	
	public HealAuraHealingDependency(byte[] data) : base(data) {}
	
	public HealAuraHealingDependency(int tick, int healerId, Dictionary<int, List<HitCubeInfo>> _healedCubes)
	{
		this.healerId		= healerId;
		this.tick			= tick;
		healedCubesPerPlayer= _healedCubes;
    }
	
	public override byte[] Serialise()
	{
		using (MemoryStream memoryStream = new MemoryStream())
		{
			using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
			{
				binaryWriter.Write((byte)healerId);
				binaryWriter.Write((byte)tick);

				// write target count
                int targetCount = healedCubesPerPlayer.Count;
				// The healer id, tick and target count are each cast to a byte, so larger values
				// wrap; for example, a tick of 300 is sent as 44.
				binaryWriter.Write((byte)targetCount);

                // write data of each target cubes
				foreach (var kvp in healedCubesPerPlayer)
				{
					int targetId = kvp.Key;
					List<HitCubeInfo> cubes = kvp.Value;

					binaryWriter.Write((byte)targetId);

					// write cube count
                    int cubeCount = cubes.Count;
					// The cube count is cast to ushort, so more than 65535 cubes for one target
					// would wrap.
					binaryWriter.Write((ushort)cubeCount);

					// write cube data
					for (int i = 0; i < cubeCount; i++)
					{
						HitCubeInfo data = cubes[i];

						// Deserialise reads each coordinate back with ReadByte, so each axis must
						// be written as one byte.
						binaryWriter.Write(data.gridLoc.x);
						binaryWriter.Write(data.gridLoc.y);
						binaryWriter.Write(data.gridLoc.z);
						// bitwise write of 24bits int
						int24Serializer.WriteUInt24(binaryWriter, (uint)data.damage);
					}
                }

				return memoryStream.ToArray();
			}
		}
	}
	
    public override void Deserialise(byte[] data)
	{
		// An existing dictionary is cleared and reused, so deserialising into the same object
		// again drops earlier targets.
		if (healedCubesPerPlayer == null)
			healedCubesPerPlayer = new Dictionary<int, List<HitCubeInfo>>();
		else
			healedCubesPerPlayer.Clear();
		
		using (FastBinaryReader binaryReader = new FastBinaryReader(data))
		{
			healerId = binaryReader.ReadByte();
			tick = binaryReader.ReadByte();

			int targetCount = binaryReader.ReadByte();

			for (int k = 0; k < targetCount; k++)
			{
				int targetId = binaryReader.ReadByte();
				int cubeCount = binaryReader.ReadUInt16();

				List<HitCubeInfo> cubes = new List<HitCubeInfo>();
				for (int i = 0; i < cubeCount; i++)
				{
					HitCubeInfo cube = new HitCubeInfo();
					// The owner is not stored in the per-cube bytes; it comes from the target id
					// that precedes the cube block.
					cube.machineOwner = targetId;

					cube.gridLoc.x = binaryReader.ReadByte();
					cube.gridLoc.y = binaryReader.ReadByte();
					cube.gridLoc.z = binaryReader.ReadByte();
					cube.damage = (int)binaryReader.ReadUInt24();

					cubes.Add(cube);
                }

				// The indexer assignment means a repeated target id in the data replaces the
				// earlier list instead of merging with it.
				healedCubesPerPlayer[targetId] = cubes;
            }
		}
    }
}
