/*
 * Carries a machine's spawn data over the network as a byte payload: owner, team, player name,
 * kill count, spawn position and rotation, and centre of mass. Serialise always writes the current
 * layout. Deserialise reads either that layout or an older one, chosen by the replay compatibility
 * version.
 */
using System.IO;
using UnityEngine;




internal sealed class MachineDefinitionDependency : NetworkEvents.NetworkDependency
{
    public int owner;
    public int teamId;
    public Vector3 spawnPosition;
    public Quaternion spawnRotation;
    public string playerName;
    public int killCount;
    public Vector3 centreOfMass;
    public MachineDefinitionDependency(byte[] data) : base(data)
    {

    }

    public MachineDefinitionDependency(int _owner, int _teamId, Vector3 _spawnPosition, Quaternion _spawnRotation, string _playerName, int _killCount, Vector3 _centreOfMass)
    {
        owner = _owner;
        teamId = _teamId;
        playerName = _playerName;
        killCount = _killCount;
        spawnPosition = _spawnPosition;
        spawnRotation = _spawnRotation;
        centreOfMass = _centreOfMass;
    }

    /// <summary>
    /// Layout: team byte, owner byte, name length as ushort, name as ASCII bytes, kill count as
    /// ushort, then three compressed components each for position, rotation and centre of mass.
    /// </summary>
    public override byte[] Serialise()
    {
        using (MemoryStream stream = new MemoryStream())
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
            var encoding = new System.Text.ASCIIEncoding();
            // Team and owner are cast to one byte each, so only 0 to 255 survive; for example, an
            // owner of 300 is sent as 44.
            writer.Write((byte)teamId);
            writer.Write((byte)owner);
            // ASCIIEncoding gives one byte per character, so the character count equals the number
            // of name bytes the reader must take next.
            writer.Write((ushort)playerName.Length);
            writer.Write(encoding.GetBytes(playerName), 0, playerName.Length);
            // Kill counts above 65535 wrap; for example, 70000 is sent as 4464.
            writer.Write((ushort)killCount);
            var s3 = DataCompressor.CompressVector3(spawnPosition, DataCompressor.CompressionType.MachinePosition);
            // The rotation is packed into three components only, matching the three values read
            // back below.
            var q3 = DataCompressor.CompressQuaternion(spawnRotation, DataCompressor.CompressionType.MachineRotation);

            writer.Write(s3.x);
            writer.Write(s3.y);
            writer.Write(s3.z);

            writer.Write(q3.x);
            writer.Write(q3.y);
            writer.Write(q3.z);

            var com3 = DataCompressor.CompressVector3(centreOfMass, DataCompressor.CompressionType.MachinePosition);

            writer.Write(com3.x);
            writer.Write(com3.y);
            writer.Write(com3.z);

            return stream.ToArray();
        }
    }

    public override void Deserialise(byte[] data)
    {
        using (var binaryReader = new CustomClasses.ReadWrite.FastBinaryReader(data))
        {
            // Payloads from replays below compatibility version 6323 use the legacy layout, so the
            // version has to be set before replay data is deserialised.
            if (CustomClasses.ReplaySystem.ReplayStatic.CompatibilityGameVersion < 6323)
            {
                LegacyDeserialize(binaryReader);
                return;
            }

            var encoding = new System.Text.ASCIIEncoding();
            teamId = binaryReader.ReadByte();
            owner = binaryReader.ReadByte();

            // Read as a signed 16-bit value against the ushort written by Serialise; lengths up to
            // 32767 read back unchanged.
            int playerNameLength = binaryReader.ReadInt16();
            playerName = encoding.GetString(binaryReader.ReadBytes(playerNameLength));

            killCount = binaryReader.ReadInt16();

            var spawnPositionCompress = new DataCompressor.V3Compressed();
            var spawnRotationCompress = new DataCompressor.Q3Compressed();

            spawnPositionCompress.x = binaryReader.ReadInt16();
            spawnPositionCompress.y = binaryReader.ReadInt16();
            spawnPositionCompress.z = binaryReader.ReadInt16();

            // Each value is expanded with the same compression type used when writing, so the
            // scale matches on both ends.
            spawnPosition = DataCompressor.DecompressVector3(spawnPositionCompress, DataCompressor.CompressionType.MachinePosition);

            spawnRotationCompress.x = binaryReader.ReadInt16();
            spawnRotationCompress.y = binaryReader.ReadInt16();
            spawnRotationCompress.z = binaryReader.ReadInt16();

            spawnRotation = DataCompressor.DecompressQuaternion(spawnRotationCompress, DataCompressor.CompressionType.MachineRotation);

            var com3 = new DataCompressor.V3Compressed();

            com3.x = binaryReader.ReadInt16();
            com3.y = binaryReader.ReadInt16();
            com3.z = binaryReader.ReadInt16();

            centreOfMass = DataCompressor.DecompressVector3(com3, DataCompressor.CompressionType.MachinePosition);
        }
    }

    /// <summary>
    /// The legacy layout reads owner before team and stores the name length and kill count as
    /// 32-bit integers. It reads all position and rotation components before decompressing either;
    /// the centre of mass follows last, as in the current layout.
    /// </summary>
    private void LegacyDeserialize(CustomClasses.ReadWrite.FastBinaryReader binaryReader)
    {
        owner = binaryReader.ReadByte();
        teamId = binaryReader.ReadByte();

        int nameLength = binaryReader.ReadInt32();

        var encoding = new System.Text.ASCIIEncoding();
        playerName = encoding.GetString(binaryReader.ReadBytes(nameLength));
        killCount = binaryReader.ReadInt32();

        var spawnPositionCompress = new DataCompressor.V3Compressed();
        var spawnRotationCompress = new DataCompressor.Q3Compressed();

        spawnPositionCompress.x = binaryReader.ReadInt16();
        spawnPositionCompress.y = binaryReader.ReadInt16();
        spawnPositionCompress.z = binaryReader.ReadInt16();

        spawnRotationCompress.x = binaryReader.ReadInt16();
        spawnRotationCompress.y = binaryReader.ReadInt16();
        spawnRotationCompress.z = binaryReader.ReadInt16();

        spawnPosition = DataCompressor.DecompressVector3(spawnPositionCompress, DataCompressor.CompressionType.MachinePosition);
        spawnRotation = DataCompressor.DecompressQuaternion(spawnRotationCompress, DataCompressor.CompressionType.MachineRotation);
        
        var com3 = new DataCompressor.V3Compressed();

        com3.x = binaryReader.ReadInt16();
        com3.y = binaryReader.ReadInt16();
        com3.z = binaryReader.ReadInt16();

        centreOfMass = DataCompressor.DecompressVector3(com3, DataCompressor.CompressionType.MachinePosition);
    }
}
