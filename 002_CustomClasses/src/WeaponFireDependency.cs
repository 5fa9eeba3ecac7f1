/*
 * A network payload for one weapon shot. It adds the launch and hit positions to the
 * cube-destruction data handled by the base class. Serialise writes the two positions first and
 * then the base data, and Deserialise reads them back in that same order.
 */
using CustomClasses.ReadWrite;
using UnityEngine;
using System.Collections.Generic;

internal sealed class WeaponFireDependency : DestroyCubeDependency
{
    public Vector3 launchPosition;
    public Vector3 hitPosition;

	/// <summary>
	/// Builds a shot on the firing side. Shooter, hit offset, weapon grid key, hit cubes and
	/// timestamp go to the base constructor, and only the two positions are stored here.
	/// </summary>
	public WeaponFireDependency(Vector3 _launchPosition,
                                Vector3 _hitPosition,
                                Vector3 _hitEffectOffset,
                                int _shooterPlayerId, 
                                int shooterMachineId,
                                Byte3 _weaponGridKey,
                                List<HitCubeInfo> _hitCubes,
                                float _timestamp) : 
        base(_shooterPlayerId, shooterMachineId, _hitEffectOffset, _weaponGridKey, _hitCubes, _timestamp)
	{               
        launchPosition = _launchPosition;
        hitPosition = _hitPosition;
	}
	
	/// <summary>
	/// Rebuilds a shot from received bytes; all decoding is left to the base constructor.
	/// </summary>
	public WeaponFireDependency(byte[] data) : base(data)
	{
	}

    /// <summary>
    /// Both positions are compressed as machine positions, so the decoded values may differ
    /// slightly from the originals.
    /// </summary>
    public override byte[] Serialise()
	{
        using (var writer = FastBinaryWriter.CreateOrGetFromPool())
		{
            writer.WriteCompressedVector3(DataCompressor.CompressVector3(launchPosition, DataCompressor.CompressionType.MachinePosition));
            writer.WriteCompressedVector3(DataCompressor.CompressVector3(hitPosition, DataCompressor.CompressionType.MachinePosition));

			// The base data must come after the two vectors, because Deserialise reads the vectors
			// before handing the reader to the base class.
			SerialiseDestroyCubeData(writer);

			return writer.ToArray();
		}
	}
    
    public override void Deserialise(byte[] data)
	{		
        using (var reader = new FastBinaryReader(data))
		{
            launchPosition = DataCompressor.DecompressVector3(reader.ReadCompressedVector3(), DataCompressor.CompressionType.MachinePosition);
            // Reading must mirror Serialise exactly: launch position, then hit position, then the
            // base data.
            hitPosition = DataCompressor.DecompressVector3(reader.ReadCompressedVector3(), DataCompressor.CompressionType.MachinePosition);

			DeserializeDestroyCubeData(reader);
		}
	}
}
