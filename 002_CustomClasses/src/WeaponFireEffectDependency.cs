using System.IO;
using CustomClasses.ReadWrite;
using NetworkEvents;
using UnityEngine;

/// <summary>
/// A shot's muzzle position and direction, who fired it, from which weapon cell and when, so other
/// players can show the firing effect.
/// </summary>
internal sealed class WeaponFireEffectDependency : NetworkDependency
{
    public Vector3 launchPosition;
    public Vector3 direction;
    public int shooter;
    public Byte3 weaponGridKey;
    public float timeStamp;

    public WeaponFireEffectDependency(Vector3 _launchPosition, Vector3 _direction, int _shooter, Byte3 _weaponGridKey, float _timeStamp)
    {
        launchPosition = _launchPosition;
        direction = _direction;
        shooter = _shooter;
        weaponGridKey = _weaponGridKey;
        timeStamp = _timeStamp;
    }

    public WeaponFireEffectDependency(byte[] data) : base(data)
    {
    }

    /// <summary>
    /// Shooter byte, grid key bytes, launch position, direction, time stamp; Deserialise reads the
    /// same order.
    /// </summary>
    public override byte[] Serialise()
    {
        using (MemoryStream ms = new MemoryStream())
        {
            using (BinaryWriter writer = new BinaryWriter(ms))
            {
                writer.Write((byte)shooter);
                writer.Write(weaponGridKey.x);
                writer.Write(weaponGridKey.y);
                writer.Write(weaponGridKey.z);
                writer.Write(launchPosition.x);
                writer.Write(launchPosition.y);
                writer.Write(launchPosition.z);
                writer.Write(direction.x);
                writer.Write(direction.y);
                writer.Write(direction.z);
                writer.Write(timeStamp);

                return ms.ToArray();
            }
        }
    }

    public override void Deserialise(byte[] data)
    {
        using (FastBinaryReader reader = new FastBinaryReader(data))
        {
            shooter = reader.ReadByte();
            weaponGridKey.x = reader.ReadByte();
            weaponGridKey.y = reader.ReadByte();
            weaponGridKey.z = reader.ReadByte();
            launchPosition = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
            direction = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
            timeStamp = reader.ReadSingle();
        }
    }
}
