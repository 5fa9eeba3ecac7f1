/*
 * Stores one remote player's motion per replay tick, keyed by tick. It writes a 24-bit count
 * followed by tick and payload pairs, and reads the same layout back.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CustomClasses.ReplaySystem
{
	internal class RemotePlayerData
	{
		public RemotePlayerData()
		{
			this._dataPerTick = new Dictionary<int, MachineMotionDependency>(512);
		}

		public RemotePlayerData(BinaryReader reader)
		{
			this.Deserialize(reader);
		}

		internal void Record(int tick, MachineMotionDependency data)
		{
			// A second record for the same tick replaces the first.
			this._dataPerTick[tick] = data;
		}

		internal void Serialize(BinaryWriter writer)
		{
			int24Serializer.WriteUInt24(writer, (uint)this._dataPerTick.Count);
			foreach (KeyValuePair<int, MachineMotionDependency> keyValuePair in this._dataPerTick)
			{
				int24Serializer.WriteUInt24(writer, (uint)keyValuePair.Key);
				writer.Write(keyValuePair.Value.Serialise());
			}
		}

		internal void Deserialize(BinaryReader reader)
		{
			uint num = int24Serializer.ReadUInt24(reader);
			int capacity = (int)num;
			Stream baseStream = reader.BaseStream;
			if (baseStream.CanSeek)
			{
				// Capacity is capped at the bytes left in a seekable stream, so a bad count cannot
				// preallocate more entries than the data could hold; the loop still reads the full
				// count.
				capacity = (int)Math.Min(capacity, baseStream.Length - baseStream.Position);
			}
			this._dataPerTick = new Dictionary<int, MachineMotionDependency>(capacity);
			for (int i = 0; i < (int)num; i++)
			{
				int key = (int)int24Serializer.ReadUInt24(reader);
				this._dataPerTick[key] = new MachineMotionDependency(reader);
			}
		}

		/// <summary>
		/// Returns null when nothing was recorded for that tick.
		/// </summary>
		internal MachineMotionDependency Get(int replayTick)
		{
			MachineMotionDependency result;
			if (this._dataPerTick.TryGetValue(replayTick, out result))
			{
				return result;
			}
			return null;
		}

		private Dictionary<int, MachineMotionDependency> _dataPerTick;
	}
}
