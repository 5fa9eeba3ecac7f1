using NetworkEvents;
using CustomClasses.ReadWrite;

namespace CustomClasses.PowerUps
{
    /// <summary>
    /// Pickup payload: instance id, picking player, definition id, then the network time the
    /// effect expires at.
    /// </summary>
    internal sealed class PlayerPickupPowerUpDependency : NetworkDependency
    {
        public int instanceId;
        public int pickingPlayer;
        public uint definitionId;
        public float expiresAt;

        public PlayerPickupPowerUpDependency(byte[] data) : base(data) { }

        public override void Deserialise(byte[] data)
        {
            using (FastBinaryReader reader = new FastBinaryReader(data))
            {
                instanceId = reader.ReadInt16();
                pickingPlayer = reader.ReadByte();
                definitionId = reader.ReadUInt16();
                expiresAt = reader.ReadSingle();
            }
        }
    }
}
