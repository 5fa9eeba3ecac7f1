using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// A robot as a list of cubes, and its binary form: the cube count (int32), then
/// per cube its type id (uint32), grid x, y, z and rotation index (one byte each).
/// </summary>
public sealed class MachineModel
{
	const int CUBE_SIZE = 8;

	/// <summary>
	/// The cubes of the model.
	/// </summary>
	public sealed class MachineDTO
	{
		public readonly List<CubeData> cubes;

		public MachineDTO(List<CubeData> cubes)
		{
			this.cubes = cubes;
		}

		public int Count
		{
			get { return cubes.Count; }
		}

		public CubeData this[int index]
		{
			get { return cubes[index]; }
		}
	}

	public MachineDTO DTO { get; private set; }

	public MachineModel()
		: this(new List<CubeData>())
	{
	}

	public MachineModel(byte[] robotData)
	{
		int count = BitConverter.ToInt32(robotData, 0);
		List<CubeData> cubes = new List<CubeData>(count);
		for (int i = 0; i < count; i++)
		{
			int offset = 4 + i * CUBE_SIZE;
			cubes.Add(new CubeData(BitConverter.ToUInt32(robotData, offset),
				new Byte3(robotData[offset + 4], robotData[offset + 5], robotData[offset + 6]),
				robotData[offset + 7]));
		}
		DTO = new MachineDTO(cubes);
	}

	public MachineModel(MachineModel model)
	{
		List<CubeData> cubes = new List<CubeData>(model.DTO.Count);
		for (int i = 0; i < model.DTO.Count; i++)
		{
			CubeData cube = model.DTO[i];
			cubes.Add(new CubeData(cube.iID, cube.gridLocation, cube.rotationIndex));
		}
		DTO = new MachineDTO(cubes);
	}

	MachineModel(List<CubeData> cubes)
	{
		DTO = new MachineDTO(cubes);
	}

	public static MachineModel BuildMachineModelFromCubeList(InstantiatedCube[] cubes)
	{
		List<CubeData> cubeList = new List<CubeData>(cubes.Length);
		for (int i = 0; i < cubes.Length; i++)
			cubeList.Add(new CubeData(cubes[i].CubeType.ID, cubes[i].gridPos, cubes[i].rotationIndex));
		return new MachineModel(cubeList);
	}

	public byte[] GetCompressedRobotData()
	{
		using (MemoryStream stream = BuildBinaryStream())
			return stream.ToArray();
	}

	/// <summary>
	/// A stream holding the binary form, positioned at its end so more can be written after it.
	/// </summary>
	public MemoryStream BuildBinaryStream()
	{
		MemoryStream stream = new MemoryStream(4 + DTO.Count * CUBE_SIZE);
		stream.Write(BitConverter.GetBytes(DTO.Count), 0, 4);
		for (int i = 0; i < DTO.Count; i++)
		{
			CubeData cube = DTO[i];
			stream.Write(BitConverter.GetBytes(cube.iID), 0, 4);
			stream.WriteByte(cube.gridLocation.x);
			stream.WriteByte(cube.gridLocation.y);
			stream.WriteByte(cube.gridLocation.z);
			stream.WriteByte(cube.rotationIndex);
		}
		return stream;
	}
}
