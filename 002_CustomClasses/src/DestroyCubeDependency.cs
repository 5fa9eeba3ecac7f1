/*
 * Packs one shot's cube hits for the network: shooter ids, weapon grid key, hit-effect offset, a
 * list of per-cube hits and a timestamp. Serialise writes a fixed header, then splits the hit list
 * into runs of consecutive entries with the same machine owner. Each run is written as owner byte,
 * 16-bit count, then grid location, 24-bit damage and destroyed flag per cube, with the timestamp
 * last. Deserialise reads that layout back, guarded by replay compatibility versions, and adds up
 * totalDamage.
 */
using System.Collections.Generic;
using CustomClasses;
using CustomClasses.ReadWrite;
using CustomClasses.ReplaySystem;
using UnityEngine;

internal class DestroyCubeDependency : NetworkEvents.NetworkDependency
{
    public float timeStamp
    {
        get;
        private set;
    }

    public int shooterMachineId = -1;
    public int shooterPlayerId;
    public Byte3 weaponGridKey;
    public Vector3 hitEffectOffset;

    public List<HitCubeInfo> hitCubeInfo = new List<HitCubeInfo>();

    public uint totalDamage;

    public DestroyCubeDependency(int _shooterPid, int _shooterMid, Vector3 _hitEffectOffset, Byte3 _weaponGridKey, List<HitCubeInfo> _hitCubeInfo, float _timestamp)
    {
        shooterPlayerId = _shooterPid;
        shooterMachineId = _shooterMid;
        hitEffectOffset = _hitEffectOffset;
        weaponGridKey = _weaponGridKey;
        hitCubeInfo = _hitCubeInfo;
        timeStamp = _timestamp;
    }

    public DestroyCubeDependency(byte[] data) : base(data)
    {
        
    }

    public void MinorIncreaseToTimeStamp()
    {
        // Adds 0.001 per call; Serialise sends the shifted value.
        timeStamp += 0.001f;
    }

    #region Network

    public override byte[] Serialise()
    {
        using (FastBinaryWriter binaryWriter = FastBinaryWriter.CreateOrGetFromPool())
        {
            SerialiseDestroyCubeData(binaryWriter);

            return binaryWriter.ToByteArray();
        }
    }

    public override void Deserialise(byte[] data)
    {
        using (FastBinaryReader binaryReader = new FastBinaryReader(data))
        {
            DeserializeDestroyCubeData(binaryReader);
        }
    }

    protected void SerialiseDestroyCubeData(FastBinaryWriter binaryWriter)
    {
        binaryWriter.WriteByte((byte)shooterMachineId);
        binaryWriter.WriteByte((byte)shooterPlayerId);
        binaryWriter.WriteVectorByte3(weaponGridKey);
        binaryWriter.WriteCompressedVector3(DataCompressor.CompressVector3(hitEffectOffset, DataCompressor.CompressionType.MachinePosition));

        // cubeCounts collects the start index of each run plus a final end index. For owners
        // [3,3,5,3] this gives ids [3,5,3] and cubeCounts [0,2,3,4], so run sizes are 2, 1 and 1.
        // An owner that reappears later in the list starts a new run.
        byte lastMachineId = 0;
        List<byte> orderedMachineIds = new List<byte>();
        List<int> cubeCounts = new List<int>();
        for (int i = 0; i < hitCubeInfo.Count; i++)
        {
            // The Count check makes the first entry always open a run, even when its owner equals
            // the initial lastMachineId of 0.
            if (orderedMachineIds.Count == 0 || lastMachineId != hitCubeInfo[i].machineOwner)
            {
                lastMachineId = (byte)hitCubeInfo[i].machineOwner;
                orderedMachineIds.Add(lastMachineId);
                cubeCounts.Add(i);
            }
        }
        cubeCounts.Add(hitCubeInfo.Count);

        int count = 0;

        binaryWriter.WriteByte((byte)orderedMachineIds.Count);
        for (int i = 0; i < orderedMachineIds.Count; i++)
        {
            binaryWriter.WriteByte(orderedMachineIds[i]);
            ushort countInThisBatch = (ushort)(cubeCounts[i + 1] - cubeCounts[i]);
            binaryWriter.WriteUInt16(countInThisBatch);
            for (int j = 0; j < countInThisBatch; j++)
            {
                // count walks the list in order across all runs, so each run reads exactly the
                // entries its start and end indices cover.
                HitCubeInfo info = hitCubeInfo[count++];

                binaryWriter.WriteVectorByte3(info.gridLoc);
                binaryWriter.WriteUInt24((uint)info.damage);
                binaryWriter.WriteBoolean(info.destroyed);
            }
        }

        binaryWriter.WriteSingle(timeStamp);
    }

    protected void DeserializeDestroyCubeData(FastBinaryReader binaryReader)
    {
        // Older data has no shooter machine byte, so shooterMachineId keeps its field default of
        // -1.
        if (ReplayStatic.CompatibilityGameVersion >= 6401)
        {
            shooterMachineId = binaryReader.ReadByte();
        }

        shooterPlayerId = binaryReader.ReadByte();
        weaponGridKey = binaryReader.ReadVectorByte3();
        hitEffectOffset = DataCompressor.DecompressVector3(binaryReader.ReadCompressedVector3(), DataCompressor.CompressionType.MachinePosition);
        byte batchCount = binaryReader.ReadByte();
        for (int i = 0; i < batchCount; i++)
        {
            int blockMachineId = binaryReader.ReadByte();
            int entryCount = binaryReader.ReadUInt16();
            for (int j = 0; j < entryCount; j++)
            {
                HitCubeInfo info = new HitCubeInfo();

                info.machineOwner = blockMachineId;
                info.gridLoc = binaryReader.ReadVectorByte3();
                uint damage;
                // Damage is 24 bits from version 6300 on and 16 bits before, so the reader must
                // match the writer's version.
                if (ReplayStatic.CompatibilityGameVersion >= 6300)
                {
                    damage = binaryReader.ReadUInt24();
                }
                else
                {
                    damage = binaryReader.ReadUInt16();
                }
                info.damage = (int)damage;
                // totalDamage is never reset here, and entries are appended to the existing list.
                totalDamage += damage;
                info.destroyed = binaryReader.ReadBoolean();
                hitCubeInfo.Add(info);
            }
        }

        timeStamp = binaryReader.ReadSingle();
    }
    #endregion Network

}
