/*
 * PowerUpSpawnData is the immutable description of one spawn. SpawnPowerUpDependency decodes it
 * from a payload of seven 16-bit values: instance id, definition id, size, vertical visual offset,
 * and the x, y and z of the position. Rotation is not part of the payload and is always zero.
 */
using UnityEngine;
using NetworkEvents;
using CustomClasses.ReadWrite;

namespace CustomClasses.PowerUps
{
    internal class PowerUpSpawnData
    {
        public readonly int instanceId;
        public readonly uint definitionId;
        public readonly Vector3 position;
        public readonly Vector3 eulerRotation;
        public readonly float size;
        public readonly float visualUpOffset;

        public PowerUpSpawnData(int instanceId, uint definitionId, Vector3 position, Vector3 eulerRotation, float size, float visualUpOffset)
        {
            this.instanceId = instanceId;
            this.definitionId = definitionId;
            this.position = position;
            this.eulerRotation = eulerRotation;
            this.size = size;
            this.visualUpOffset = visualUpOffset;
        }
    }

    internal sealed class SpawnPowerUpDependency : NetworkDependency
    {
        public PowerUpSpawnData spawnData;

        public SpawnPowerUpDependency(byte[] data) : base(data) { }

        public override void Deserialise(byte[] data)
        {
            using (FastBinaryReader reader = new FastBinaryReader(data))
            {
                // Read as a signed 16-bit value, so instance ids range from -32768 to 32767.
                int instanceId = reader.ReadInt16();
                uint definitionId = reader.ReadUInt16();
                // Size and offset both use the MachineTarget scheme.
                float size = reader.ReadInt16().DecompressFloat(DataCompressor.CompressionType.MachineTarget);
                float uppness = reader.ReadInt16().DecompressFloat(DataCompressor.CompressionType.MachineTarget);

                short posX = reader.ReadInt16();
                short posY = reader.ReadInt16();
                short posZ = reader.ReadInt16();
                // The three shorts are decompressed together as one position with the
                // MachinePosition scheme.
                var pos = new DataCompressor.V3Compressed(posX, posY, posZ).DecompressPosition(DataCompressor.CompressionType.MachinePosition);

                // The payload is 14 bytes in total.
                spawnData = new PowerUpSpawnData(instanceId, definitionId, pos, Vector3.zero, size, uppness);
            }
        }
    }
}
