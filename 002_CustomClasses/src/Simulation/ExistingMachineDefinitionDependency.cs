using System.Collections.Generic;
using System.IO;
using System.Text;
using CustomClasses.ReadWrite;
using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// A machine that was already in the match when this client joined: team, owner, name, kill
    /// count, pose, then the damage each damaged cube (by cube key) has taken.
    /// </summary>
    internal sealed class ExistingMachineDefinitionDependency : NetworkEvents.NetworkDependency
    {
        public int owner;
        public int teamId;
        public string playerName;
        public int killCount;
        public Vector3 position;
        public Quaternion rotation;
        public Dictionary<uint, int> damagedCubes = new Dictionary<uint, int>();

        public ExistingMachineDefinitionDependency(int _owner, int _teamId, string _playerName, int _killCount, Vector3 _position, Quaternion _rotation, Dictionary<uint, int> _damagedCubes)
        {
            owner = _owner;
            teamId = _teamId;
            playerName = _playerName;
            killCount = _killCount;
            position = _position;
            rotation = _rotation;
            damagedCubes = _damagedCubes;
        }

        public ExistingMachineDefinitionDependency(byte[] data)
            : base(data)
        {
        }

        public override byte[] Serialise()
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                byte[] name = Encoding.ASCII.GetBytes(playerName);
                writer.Write((byte)teamId);
                writer.Write((byte)owner);
                writer.Write((ushort)name.Length);
                writer.Write(name);
                writer.Write((ushort)killCount);
                writer.Write(position.x);
                writer.Write(position.y);
                writer.Write(position.z);
                writer.Write(rotation.x);
                writer.Write(rotation.y);
                writer.Write(rotation.z);
                writer.Write(rotation.w);
                writer.Write(damagedCubes.Count);
                foreach (KeyValuePair<uint, int> pair in damagedCubes)
                {
                    writer.Write(pair.Key);
                    writer.Write(pair.Value);
                }
                return stream.ToArray();
            }
        }

        public override void Deserialise(byte[] data)
        {
            using (FastBinaryReader reader = new FastBinaryReader(data))
            {
                teamId = reader.ReadByte();
                owner = reader.ReadByte();
                int nameLength = reader.ReadUInt16();
                playerName = Encoding.ASCII.GetString(reader.ReadBytes(nameLength));
                killCount = reader.ReadUInt16();
                position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                rotation = new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    uint key = reader.ReadUInt32();
                    damagedCubes[key] = reader.ReadInt32();
                }
            }
        }
    }
}
