using System.Collections.Generic;
using CustomClasses.ReadWrite;

namespace Simulation
{
    /// <summary>
    /// One count byte, then one id byte per shooter to award.
    /// </summary>
    internal sealed class AssistBonusRequestDependency : NetworkEvents.NetworkDependency
    {
        public List<int> shooters = new List<int>();

        public AssistBonusRequestDependency(List<int> _shooters)
        {
            shooters = _shooters;
        }

        public AssistBonusRequestDependency(byte[] data)
            : base(data)
        {
        }

        public override byte[] Serialise()
        {
            byte[] data = new byte[shooters.Count + 1];
            data[0] = (byte)shooters.Count;
            for (int i = 0; i < shooters.Count; i++)
                data[i + 1] = (byte)shooters[i];
            return data;
        }

        public override void Deserialise(byte[] data)
        {
            using (FastBinaryReader reader = new FastBinaryReader(data))
            {
                int count = reader.ReadByte();
                for (int i = 0; i < count; i++)
                    shooters.Add(reader.ReadByte());
            }
        }
    }
}
