/*
 * Carries per-player bonus data over the network as bytes: a map from player id to a map of
 * machine key to value. Serialise writes a player count byte, then for each player an id byte, a
 * 32-bit machine count and 32-bit key/value pairs. Deserialise reads the same layout back into a
 * fresh dictionary.
 */
using System.Collections.Generic;
using System.IO;
using CustomClasses.ReadWrite;
using NetworkEvents;

namespace Simulation
{
    class DefendTheBaseBonusRequestDependency : NetworkDependency
    {
        public Dictionary<int, Dictionary<uint, uint>> dependencyData { get; private set; }

        //constructors


        public DefendTheBaseBonusRequestDependency(Dictionary<int, Dictionary<uint, uint>> playerBonusesData)
        {
            dependencyData = playerBonusesData;
        }

        public DefendTheBaseBonusRequestDependency(byte[] data) : base(data)
        {

        }

        //public functions

        public override byte[] Serialise()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(stream))
                {
                    // Convert.ToByte throws OverflowException for more than 255 players or for a
                    // player id outside 0 to 255, so both must fit in a byte.
                    bw.Write(System.Convert.ToByte(dependencyData.Count));  //Amount of players

                    foreach (var dataPerPlayer in dependencyData)
                    {
                        bw.Write(System.Convert.ToByte(dataPerPlayer.Key));     //Player Id
                        // One player with one machine gives 1 + 1 + 4 + 8 = 14 bytes in total.
                        bw.Write(dataPerPlayer.Value.Keys.Count);               //Amount of machines

                        foreach (var dataPerMachine in dataPerPlayer.Value)
                        {
                            bw.Write(dataPerMachine.Key);       //Machine key
                            bw.Write(dataPerMachine.Value);
                        }
                    }

                    byte[] destructionGroupData = stream.ToArray();

                    return destructionGroupData;
                }
            }
        }

        public override void Deserialise(byte[] data)
        {
            // Replaces any earlier data rather than merging into it.
            dependencyData = new Dictionary<int, Dictionary<uint, uint>>();

            using (FastBinaryReader br = new FastBinaryReader(data))
            {
                int playerAmount = System.Convert.ToInt32(br.ReadByte());

                for (int i = 0; i < playerAmount; i++)
                {
                    int playerAttackerId = System.Convert.ToInt32(br.ReadByte());
                    Dictionary<uint, uint> attackerReceivedDamageData = new Dictionary<uint, uint>();

                    // Dictionary.Add throws ArgumentException if the same player id appears twice
                    // in the stream.
                    dependencyData.Add(playerAttackerId, attackerReceivedDamageData);

                    int damageMachineAmountPerPlayer = br.ReadInt32();

                    for (int j = 0; j < damageMachineAmountPerPlayer; j++)
                    {
                        uint machineKey = br.ReadUInt32();
                        uint damageDealt = br.ReadUInt32();

                        // A repeated machine key within one player throws the same way.
                        attackerReceivedDamageData.Add(machineKey, damageDealt);
                    }
                }
            }
        }
    }
}
