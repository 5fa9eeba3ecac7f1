using NetworkEvents;
using CustomClasses.ReadWrite;

namespace CustomClasses.PowerUps
{
    /// <summary>
    /// Despawn payload: the instance id the power-up was spawned with, as a signed 16-bit value.
    /// </summary>
    internal sealed class DespawnPowerUpDependency : NetworkDependency
    {
        public int instanceId;

        public DespawnPowerUpDependency(byte[] data) : base(data) { }

        public override void Deserialise(byte[] data)
        {
            using (FastBinaryReader reader = new FastBinaryReader(data))
            {
                instanceId = reader.ReadInt16();
            }
        }
    }
}
