/*
 * Network message describing a machine teleport: position, rotation, owning player, animation type
 * and delay, and a camera-reset flag. Serialise writes a fixed layout that Deserialise reads back
 * in the same order: three compressed position components, three compressed rotation components, a
 * player byte, a combined animation byte, and a float delay only when an animation is set. The
 * camera-reset flag has no byte of its own and is folded into the animation byte.
 */
using NetworkEvents;
using Simulation;
using System.IO;
using UnityEngine;
using CustomClasses.ReadWrite;

namespace CustomClasses
{
    internal sealed class TeleportMachineDependency : NetworkDependency
    {
        /// <summary>
        /// Added to the animation byte to request a camera reset; round-tripping needs animation
        /// type values below 127, and the sum must still fit in a byte.
        /// </summary>
        private const int CAM_RESET_OFFSET = 127;
        public Vector3 position;
        public Quaternion rotation;
        public int playerId;
        public TeleportType animType;
        public float animDelay;
        public bool resetCamera;

        public TeleportMachineDependency(byte[] data) : base(data)
        {
        }

        public TeleportMachineDependency(Vector3 _position, Quaternion _rotation, int _owner, TeleportType _animType, float _animDelay = 0.2f, bool _resetCamera = false)
        {
            this.position = _position;
            this.rotation = _rotation;
            this.playerId = _owner;
            this.animType = _animType;
            this.animDelay = _animDelay;
            this.resetCamera = _resetCamera;
        }

        public override byte[] Serialise()
        {
            using (var memory = new MemoryStream())
            {
                using (var w = new BinaryWriter(memory))
                {
                    int a = (byte)animType;

                    // Trigger camera reset
                    if(resetCamera)
                        a += CAM_RESET_OFFSET;

                    var compPos = DataCompressor.CompressVector3(position, DataCompressor.CompressionType.MachinePosition);
                    var compRot = DataCompressor.CompressQuaternion(rotation, DataCompressor.CompressionType.MachineRotation);

                    w.Write(compPos.x);
                    w.Write(compPos.y);
                    w.Write(compPos.z);

                    w.Write(compRot.x);
                    w.Write(compRot.y);
                    w.Write(compRot.z);
                    
                    // The player ID is cut to one byte, so only IDs 0 to 255 survive the trip.
                    w.Write((byte)playerId);
                    w.Write((byte)a);

                    // With no animation no delay is sent, and the reader leaves animDelay
                    // untouched in that case.
                    if (animType != TeleportType.none)
                        w.Write(animDelay);

                    return memory.ToArray();
                }
            }
        }

        public override void Deserialise(byte[] data)
        {
            using (var reader = new FastBinaryReader(data))
            {
                DataCompressor.V3Compressed cposition = default(DataCompressor.V3Compressed);
                DataCompressor.Q3Compressed crotation = default(DataCompressor.Q3Compressed);

                // Reads must follow Serialise's write order exactly; each compressed component is
                // read as Int16.
                cposition.x = reader.ReadInt16();
                cposition.y = reader.ReadInt16();
                cposition.z = reader.ReadInt16();

                crotation.x = reader.ReadInt16();
                crotation.y = reader.ReadInt16();
                crotation.z = reader.ReadInt16();

                position = DataCompressor.DecompressVector3(cposition, DataCompressor.CompressionType.MachinePosition);
                rotation = DataCompressor.DecompressQuaternion(crotation, DataCompressor.CompressionType.MachineRotation);

                playerId = reader.ReadByte();
                int a = reader.ReadByte();

                // For example animation type 2 with resetCamera set is written as 129; here 127 is
                // subtracted back to 2 and resetCamera is set.
                if(a >= CAM_RESET_OFFSET) // Camera reset
                {
                    a -= CAM_RESET_OFFSET;
                    resetCamera = true;
                }

                animType = (TeleportType)(byte)a;

                if (animType != TeleportType.none)
                    animDelay = reader.ReadSingle();
            }
        }
    }
}
