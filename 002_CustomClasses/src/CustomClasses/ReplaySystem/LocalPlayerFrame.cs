/*
 * Holds one recorded snapshot of the local player and converts it to and from a compact binary
 * form. Each snapshot has a tick and mouse angles, and full frames also carry position, rotation,
 * aim target and velocity. Serialize and Deserialize walk the same field order and pick the same
 * mouse compression types from ReplayStatic.CompatibilityGameVersion, so that value must match
 * between writing and reading. Mouse-only frames stop after the mouse values, so they are shorter
 * than full frames. Interpolate builds a blended frame between two stored ones for smooth
 * playback.
 */
using System.IO;
using UnityEngine;

namespace CustomClasses.ReplaySystem
{
	internal class LocalPlayerFrame
	{
		public LocalPlayerFrame(int tick, Vector3 position, Quaternion rotation, Vector3 target, Vector3 velocity, Vector2 mouse, bool mouseOnly)
		{
			this.tick = tick;
			this.position = position;
			this.rotation = rotation;
			this.target = target;
			this.velocity = velocity;
			this.isMouseOnly = mouseOnly;
			this.mouse = mouse;
		}

		public LocalPlayerFrame(BinaryReader reader)
		{
			this.Deserialize(reader);
		}

		/// <summary>
		/// Writes the tick as a 24-bit value, the mouse-only flag and two compressed mouse shorts.
		/// Full frames then add position x as a float, compressed position y, position z as a
		/// float, three rotation shorts, three target-offset shorts and three velocity shorts.
		/// </summary>
		internal void Serialize(BinaryWriter writer)
		{
			DataCompressor.CompressionType type = DataCompressor.CompressionType.ReplayMouseX;
			DataCompressor.CompressionType type2 = DataCompressor.CompressionType.ReplayMouseY;
			// Versions below 6102 use the _Old mouse compression types; Deserialize makes the same
			// choice, so both sides must see the same CompatibilityGameVersion.
			if (ReplayStatic.CompatibilityGameVersion < 6102)
			{
				type = DataCompressor.CompressionType.ReplayMouseX_Old;
				type2 = DataCompressor.CompressionType.ReplayMouseY_Old;
			}
			int24Serializer.WriteUInt24(writer, (uint)this.tick);
			writer.Write(this.isMouseOnly);
			short value = DataCompressor.CompressFloat(this.mouse.x, type);
			short value2 = DataCompressor.CompressFloat(this.mouse.y, type2);
			writer.Write(value);
			writer.Write(value2);
			if (this.isMouseOnly)
			{
				return;
			}
			writer.Write(this.position.x);
			writer.Write(DataCompressor.CompressFloat(this.position.y, DataCompressor.CompressionType.ReplayPositionY));
			writer.Write(this.position.z);
			DataCompressor.Q3Compressed q3Compressed = DataCompressor.CompressQuaternion(this.rotation, DataCompressor.CompressionType.MachineRotation);
			writer.Write(q3Compressed.x);
			writer.Write(q3Compressed.y);
			writer.Write(q3Compressed.z);
			// Overwrites the target field itself with its offset from position, so after Serialize
			// the object holds the offset rather than the world point; Deserialize adds position
			// back.
			this.target -= this.position;
			DataCompressor.V3Compressed v3Compressed = DataCompressor.CompressPosition(this.target, DataCompressor.CompressionType.EulerRotation);
			writer.Write(v3Compressed.x);
			writer.Write(v3Compressed.y);
			writer.Write(v3Compressed.z);
			DataCompressor.V3Compressed v3Compressed2 = DataCompressor.CompressVector3(this.velocity, DataCompressor.CompressionType.ReplayMachineVelocity);
			writer.Write(v3Compressed2.x);
			writer.Write(v3Compressed2.y);
			writer.Write(v3Compressed2.z);
		}

		/// <summary>
		/// Reads fields in exactly the order Serialize writes them; for a mouse-only frame,
		/// position, rotation, target and velocity keep their default values.
		/// </summary>
		internal void Deserialize(BinaryReader read)
		{
			DataCompressor.CompressionType type = DataCompressor.CompressionType.ReplayMouseX;
			DataCompressor.CompressionType type2 = DataCompressor.CompressionType.ReplayMouseY;
			if (ReplayStatic.CompatibilityGameVersion < 6102)
			{
				type = DataCompressor.CompressionType.ReplayMouseX_Old;
				type2 = DataCompressor.CompressionType.ReplayMouseY_Old;
			}
			this.tick = (int)int24Serializer.ReadUInt24(read);
			this.isMouseOnly = read.ReadBoolean();
			short compressed = read.ReadInt16();
			short compressed2 = read.ReadInt16();
			this.mouse = new Vector2(DataCompressor.DecompressFloat(compressed, type), DataCompressor.DecompressFloat(compressed2, type2));
			if (this.isMouseOnly)
			{
				return;
			}
			this.position.x = read.ReadSingle();
			this.position.y = DataCompressor.DecompressFloat(read.ReadInt16(), DataCompressor.CompressionType.ReplayPositionY);
			this.position.z = read.ReadSingle();
			short num = read.ReadInt16();
			short num2 = read.ReadInt16();
			short num3 = read.ReadInt16();
			this.rotation = DataCompressor.DecompressQuaternion(new DataCompressor.Q3Compressed(num, num2, num3), DataCompressor.CompressionType.MachineRotation);
			short num4 = read.ReadInt16();
			short num5 = read.ReadInt16();
			short num6 = read.ReadInt16();
			// Target was stored relative to position, so position must be decoded before this
			// line. Example: position (10,0,5) plus decoded offset (2,1,0) gives target (12,1,5).
			this.target = this.position + DataCompressor.DecompressPosition(new DataCompressor.V3Compressed(num4, num5, num6), DataCompressor.CompressionType.EulerRotation);
			short num7 = read.ReadInt16();
			short num8 = read.ReadInt16();
			short num9 = read.ReadInt16();
			this.velocity = DataCompressor.DecompressPosition(new DataCompressor.V3Compressed(num7, num8, num9), DataCompressor.CompressionType.ReplayMachineVelocity);
		}

		/// <summary>
		/// Blends every field linearly with factor t, where 0 gives lhs and 1 gives rhs; Unity's
		/// Lerp calls clamp t to the 0..1 range.
		/// </summary>
		public static LocalPlayerFrame Interpolate(LocalPlayerFrame lhs, LocalPlayerFrame rhs, float t)
		{
			Vector3 position = Vector3.Lerp(lhs.position, rhs.position, t);
			Quaternion rotation = Quaternion.Lerp(lhs.rotation, rhs.rotation, t);
			Vector3 target = Vector3.Lerp(lhs.target, rhs.target, t);
			Vector3 velocity = Vector3.Lerp(lhs.velocity, rhs.velocity, t);
			Vector2 mouse = Vector2.Lerp(lhs.mouse, rhs.mouse, t);
			// The tick is lerped as a float and rounded, e.g. ticks 4 and 8 at t=0.3 give 5.2,
			// which becomes 5.
			int tick = Mathf.RoundToInt(Mathf.Lerp((float)lhs.tick, (float)rhs.tick, t));
			// The result is mouse-only if either source is, so a blend touching a mouse-only frame
			// never drives position.
			return new LocalPlayerFrame(tick, position, rotation, target, velocity, mouse, lhs.isMouseOnly || rhs.isMouseOnly);
		}

		public int tick;

		public Vector3 position;

		public Quaternion rotation;

		public Vector3 target;

		public Vector3 velocity;

		public bool isMouseOnly;

		public Vector2 mouse;
	}
}
