/*
 * Network payload for a shot's result: shooter, machine, weapon grid key, hit point, hit flags,
 * timestamp, target type and surface normal. Serialise and Deserialise must write and read fields
 * in the same order. Deserialise also checks ReplayStatic.CompatibilityGameVersion, so payloads
 * from older compatibility versions that lack some fields still decode.
 */
using UnityEngine;
using CustomClasses.ReplaySystem;

internal sealed class FireMissDependency : NetworkEvents.NetworkDependency
{
    /// <summary>
    /// -1 stands for no machine id, and FireMissClientCommand then falls back to the shooter's
    /// active machine.
    /// </summary>
    public int machineId = -1;
    public int shooter;
    public Byte3 weaponGridKey;
    public Vector3 hitPoint;
    public bool hit;
    public bool hitSelf;
    public float timeStamp;
    public TargetType targetType;
    public Vector3 normal;

    public FireMissDependency(
       int _shooter, int _machineId, Byte3 _weaponGridKey, Vector3 _hitPoint,
       bool _hit, bool _hitSelf, float _timeStamp, TargetType _targetType, Vector3 _normal)
    {
        shooter = _shooter;
        machineId = _machineId;
        weaponGridKey = _weaponGridKey;
        hitPoint = _hitPoint;
        hit = _hit;
        hitSelf = _hitSelf;
        timeStamp = _timeStamp;
        targetType = _targetType;
        normal = _normal;
    }

    /// <summary>
    /// Before using this constructor, need to make sure the right type of object is being deserialised. e.g. checking the networkEvent header should do the job
    /// </summary>
    public FireMissDependency(byte[] data) : base(data) { }

    #region Packing/Unpacking

    public override byte[] Serialise()
    {
        using (var writer = CustomClasses.ReadWrite.FastBinaryWriter.CreateOrGetFromPool())
        {
            // Shooter and machine id each take a single byte.
            writer.WriteByte((byte)shooter);
            writer.WriteByte((byte)machineId);
            writer.WriteVectorByte3(weaponGridKey);
            // The hit point is compressed with the FireMissRange scheme and must be decompressed
            // with the same one.
            writer.WriteCompressedVector3(DataCompressor.CompressVector3(hitPoint, DataCompressor.CompressionType.FireMissRange));
            writer.WriteSingle(timeStamp);

            byte bits = 0;
            // Both flags share one byte, with hit in bit 0 and hitSelf in bit 1; for example, hit
            // and hitSelf both true give 3.
            bits |= (byte)(hit ? 1 : 0);
            bits |= (byte)((hitSelf ? 1 : 0) << 1);

            writer.WriteByte(bits);
            writer.WriteUInt16((ushort)targetType);

            // The three normal components are written only when there is a target, each squeezed
            // into a signed byte.
            if (targetType != TargetType.Nothing)
            {
                writer.WriteSByte(DataCompressor.CompressFloatAsSignedByte(normal.x, DataCompressor.CompressionType.MachineRotation));
                writer.WriteSByte(DataCompressor.CompressFloatAsSignedByte(normal.y, DataCompressor.CompressionType.MachineRotation));
                writer.WriteSByte(DataCompressor.CompressFloatAsSignedByte(normal.z, DataCompressor.CompressionType.MachineRotation));
            }

            return writer.ToArray();
        }
    }

    public override void Deserialise(byte[] data)
    {
        using (var reader = new CustomClasses.ReadWrite.FastBinaryReader(data))
        {
            shooter = reader.ReadByte();
            // Only payloads from compatibility versions above 6400 carry a machine id byte; older
            // ones get -1.
            if(ReplayStatic.CompatibilityGameVersion > 6400)
                machineId = reader.ReadByte();
            else
                machineId = -1;
            weaponGridKey = reader.ReadVectorByte3();
            hitPoint = DataCompressor.DecompressVector3(reader.ReadCompressedVector3(), DataCompressor.CompressionType.FireMissRange);
            timeStamp = reader.ReadSingle();

            var bits = reader.ReadByte();
            hit = (bits & 1) != 0;
            // Reverses the packing; for example, a flags byte of 2 gives hit false and hitSelf
            // true.
            hitSelf = ((bits >> 1) & 1) != 0;
            targetType = (TargetType)reader.ReadUInt16();

            // Normal bytes are read only when there is a target and the compatibility version is
            // 6223 or higher; in every other case the normal is Vector3.up.
            if (targetType != TargetType.Nothing && ReplayStatic.CompatibilityGameVersion >= 6223)
            {
                normal.x = DataCompressor.DecompressFloatAsSignedByte(reader.ReadSByte(), DataCompressor.CompressionType.MachineRotation);
                normal.y = DataCompressor.DecompressFloatAsSignedByte(reader.ReadSByte(), DataCompressor.CompressionType.MachineRotation);
                normal.z = DataCompressor.DecompressFloatAsSignedByte(reader.ReadSByte(), DataCompressor.CompressionType.MachineRotation);
            }
            else
                normal = Vector3.up;
        }
    }

    #endregion
}
