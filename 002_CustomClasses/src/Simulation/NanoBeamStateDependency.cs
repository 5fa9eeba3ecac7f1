using System.IO;
using CustomClasses.ReadWrite;
using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// Shooter byte, weapon grid key, aim and hit points as floats, one flags byte, target type,
    /// aim target id and time stamp.
    /// </summary>
    internal sealed class NanoBeamStateDependency : NetworkEvents.NetworkDependency
    {
        const byte HIT = 1, HIT_SELF = 2, HIT_ALLY = 4, HIT_CUBE = 8, FIRST_SHOT = 16, LAST_SHOT = 32, HAS_AIM_TARGET = 64;

        public int shooter;
        public Byte3 weaponGridKey;
        public Vector3 aimPoint;
        public Vector3 hitPoint;
        public bool hit;
        public bool hitSelf;
        public bool hitAlly;
        public bool hitCube;
        public bool firstShot;
        public bool lastShot;
        public TargetType targetType;
        public bool hasAimTarget;
        public int aimTargetId;
        public float timeStamp;

        /// <summary>
        /// The aimed target id, or int.MinValue when the beam has no aim target.
        /// </summary>
        public int _aimTarget
        {
            get { return hasAimTarget ? aimTargetId : int.MinValue; }
        }

        public NanoBeamStateDependency(int _shooter, Byte3 _weaponGridKey, Vector3 _aimPoint, Vector3 _hitPoint, bool _hit, bool _hitSelf, bool _hitAlly,
                                       bool _hitCube, bool _firstShot, bool _lastShot, TargetType _targetType, bool _hasAimTarget, int _aimTargetId, float _timeStamp)
        {
            shooter = _shooter;
            weaponGridKey = _weaponGridKey;
            aimPoint = _aimPoint;
            hitPoint = _hitPoint;
            hit = _hit;
            hitSelf = _hitSelf;
            hitAlly = _hitAlly;
            hitCube = _hitCube;
            firstShot = _firstShot;
            lastShot = _lastShot;
            targetType = _targetType;
            hasAimTarget = _hasAimTarget;
            aimTargetId = _aimTargetId;
            timeStamp = _timeStamp;
        }

        public NanoBeamStateDependency(byte[] data)
            : base(data)
        {
        }

        public override byte[] Serialise()
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write((byte)shooter);
                writer.Write(weaponGridKey.x);
                writer.Write(weaponGridKey.y);
                writer.Write(weaponGridKey.z);
                WriteVector(writer, aimPoint);
                WriteVector(writer, hitPoint);
                byte flags = 0;
                if (hit) flags |= HIT;
                if (hitSelf) flags |= HIT_SELF;
                if (hitAlly) flags |= HIT_ALLY;
                if (hitCube) flags |= HIT_CUBE;
                if (firstShot) flags |= FIRST_SHOT;
                if (lastShot) flags |= LAST_SHOT;
                if (hasAimTarget) flags |= HAS_AIM_TARGET;
                writer.Write(flags);
                writer.Write((byte)targetType);
                writer.Write((byte)aimTargetId);
                writer.Write(timeStamp);
                return stream.ToArray();
            }
        }

        public override void Deserialise(byte[] data)
        {
            using (FastBinaryReader reader = new FastBinaryReader(data))
            {
                shooter = reader.ReadByte();
                weaponGridKey = new Byte3(reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
                aimPoint = ReadVector(reader);
                hitPoint = ReadVector(reader);
                byte flags = reader.ReadByte();
                hit = (flags & HIT) != 0;
                hitSelf = (flags & HIT_SELF) != 0;
                hitAlly = (flags & HIT_ALLY) != 0;
                hitCube = (flags & HIT_CUBE) != 0;
                firstShot = (flags & FIRST_SHOT) != 0;
                lastShot = (flags & LAST_SHOT) != 0;
                hasAimTarget = (flags & HAS_AIM_TARGET) != 0;
                targetType = (TargetType)reader.ReadByte();
                aimTargetId = reader.ReadByte();
                timeStamp = reader.ReadSingle();
            }
        }

        static void WriteVector(BinaryWriter writer, Vector3 v)
        {
            writer.Write(v.x);
            writer.Write(v.y);
            writer.Write(v.z);
        }

        static Vector3 ReadVector(FastBinaryReader reader)
        {
            return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        }
    }
}
