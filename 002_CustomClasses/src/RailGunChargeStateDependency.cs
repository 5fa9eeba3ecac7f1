/*
 * Network message for a rail gun charge state change, carrying the shooter id, the weapon's grid
 * key and the new state. Serialise writes five bytes in a fixed order and Deserialise reads them
 * back in that same order, so both must change together.
 */
using CustomClasses.ReadWrite;
using Simulation;
using System.IO;

sealed class RailGunChargeStateDependency : NetworkEvents.NetworkDependency
{
    public int shooter;
    public Byte3 weaponGridKey;
    public RailGunWeaponManager.RailGunState state;

    public RailGunChargeStateDependency(int _shooter, Byte3 _weaponGridKey, RailGunWeaponManager.RailGunState _state) : base()
    {
        shooter = _shooter;
        weaponGridKey = _weaponGridKey;
        state = _state;
    }

    public RailGunChargeStateDependency(byte[] data) : base(data)
    {
    }

    public override byte[] Serialise()
    {
        using (MemoryStream ms = new MemoryStream())
        {
            using (BinaryWriter writer = new BinaryWriter(ms))
            {
                // Shooter is cast to one byte, so ids above 255 wrap, e.g. 257 is sent as 1.
                writer.Write((byte)shooter);
                writer.Write(weaponGridKey.x);
                writer.Write(weaponGridKey.y);
                writer.Write(weaponGridKey.z);
                writer.Write((byte)state);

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
            state = (RailGunWeaponManager.RailGunState) reader.ReadByte();
        }
    }
}
