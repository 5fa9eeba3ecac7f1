/*
 * Reads a one-byte player id and a flag byte packing firing, aim and rotation status into its
 * lowest three bits.
 */
using CustomClasses.ReadWrite;

namespace CustomClasses
{
    sealed class WeaponryStatusChangeDependency : NetworkEvents.NetworkDependency
    {
        internal int playerId;
        internal bool firingStatus;
        internal bool aimStatus;
        internal bool rotationStatus;

        public WeaponryStatusChangeDependency(byte[] data) : base(data)
        {
        }

        public override void Deserialise(byte[] data)
        {
            using (var reader = new FastBinaryReader(data))
            {
                playerId = reader.ReadByte();
                var allStatus = reader.ReadByte();
                // Example: flag byte 5 (binary 101) sets firing and rotation and clears aim;
                // higher bits are ignored.
                firingStatus = (allStatus & 1) != 0;
                aimStatus = ((allStatus >> 1) & 1) != 0;
                rotationStatus = ((allStatus >> 2) & 1) != 0;
            }
        }
    }
}
