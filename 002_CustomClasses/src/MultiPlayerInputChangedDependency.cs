using System.Collections.Generic;
using System.IO;
using CustomClasses.ReadWrite;

/// <summary>
/// The server's batch of input changes: a count byte, then per player a 16-bit length and that
/// player's PlayerInputChangedDependency bytes.
/// </summary>
internal sealed class MultiPlayerInputChangedDependency : NetworkEvents.NetworkDependency
{
	public List<PlayerInputChangedDependency> players = new List<PlayerInputChangedDependency>();

	public MultiPlayerInputChangedDependency()
	{
	}

	public MultiPlayerInputChangedDependency(byte[] data)
		: base(data)
	{
	}

	public void AddPlayer(PlayerInputChangedDependency player)
	{
		players.Add(player);
	}

	public override byte[] Serialise()
	{
		using (MemoryStream stream = new MemoryStream())
		using (BinaryWriter writer = new BinaryWriter(stream))
		{
			writer.Write((byte)players.Count);
			for (int i = 0; i < players.Count; i++)
			{
				byte[] playerData = players[i].Serialise();
				writer.Write((ushort)playerData.Length);
				writer.Write(playerData);
			}
			return stream.ToArray();
		}
	}

	public override void Deserialise(byte[] data)
	{
		using (FastBinaryReader reader = new FastBinaryReader(data))
		{
			int count = reader.ReadByte();
			for (int i = 0; i < count; i++)
			{
				int length = reader.ReadUInt16();
				players.Add(new PlayerInputChangedDependency(reader.ReadBytes(length)));
			}
		}
	}
}
