/*
 * Network payload carrying two keyed score tables that are written to bytes and read back. One
 * constructor fills it from dictionaries for sending, and the other hands raw bytes to the base
 * class. Serialise and Deserialise must keep the same field order: the outer count, then for each
 * outer key its id, inner entry count and key/value pairs, then the level score count followed by
 * id/score pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CustomClasses.ReadWrite;
using NetworkEvents;

namespace Simulation
{
    class DestroyedHealedCubesBonusDependency : NetworkDependency
    {
        /// <summary>
        /// Outer keys travel as one byte each; inner keys and values travel as 4-byte unsigned
        /// ints.
        /// </summary>
        public Dictionary<int, Dictionary<uint, uint>> aggregatedCubesDependencyData { get; private set; }
        public Dictionary<int, uint> playerLevelScores { get; private set; }

        public DestroyedHealedCubesBonusDependency(Dictionary<int, Dictionary<uint, uint>> _aggregatedCubesDependencyData, Dictionary<int, uint> _playerLevelScore)
        {
            aggregatedCubesDependencyData = _aggregatedCubesDependencyData;
            playerLevelScores = _playerLevelScore;
        }

        public DestroyedHealedCubesBonusDependency(byte[] data) : base(data)
        {
        }

        public override byte[] Serialise()
        {
            using (var f_packetStream = new MemoryStream())
            using (var w = new BinaryWriter(f_packetStream))
            {
                // Counts and outer keys are written with Convert.ToByte, which throws
                // OverflowException for any value outside 0 to 255, so 256 entries or an id of 256
                // fails the whole serialisation.
                w.Write(Convert.ToByte(aggregatedCubesDependencyData.Count));
                foreach (var aggregatedTeamDependencyData in aggregatedCubesDependencyData)
                {
                    w.Write(Convert.ToByte(aggregatedTeamDependencyData.Key));
                    // The inner entry count is a full 4-byte int, unlike the one-byte outer count,
                    // and Deserialise reads it back with ReadInt32.
                    w.Write(aggregatedTeamDependencyData.Value.Keys.Count);
                    foreach (var actionAggregatedData in aggregatedTeamDependencyData.Value)
                    {
                        w.Write(actionAggregatedData.Key); //cube type
                        w.Write(actionAggregatedData.Value);
                    }
                }
                
                w.Write(Convert.ToByte(playerLevelScores.Count));
                foreach (var levelScore in playerLevelScores)
                {
                    w.Write(Convert.ToByte(levelScore.Key));
                    w.Write(levelScore.Value);
                }

                // Example: a single outer key holding one pair, with no level scores, gives
                // 1+1+4+4+4+1 = 15 bytes.
                return f_packetStream.ToArray();
            }
        }

        public override void Deserialise(byte[] data)
        {
            // Both dictionaries are replaced rather than cleared, so a second Deserialise never
            // mixes in old entries; a duplicate key in the data makes Add throw.
            aggregatedCubesDependencyData = new Dictionary<int, Dictionary<uint, uint>>();
            playerLevelScores = new Dictionary<int, uint>();
            using(var r = new FastBinaryReader(data))
            {
                var f_numTeams = Convert.ToInt32(r.ReadByte());
                for (int i = 0; i < f_numTeams; i++)
                {
                    var team = Convert.ToInt32(r.ReadByte());
                    var cubesItems = new Dictionary<uint, uint>();
                    aggregatedCubesDependencyData.Add(team, cubesItems);
                    var numCubesItemsKeys = r.ReadInt32();
                    for (int j = 0; j < numCubesItemsKeys; j++)
                    {
                        uint cubeType = r.ReadUInt32();
                        uint cubeScore = r.ReadUInt32();
                        cubesItems.Add(cubeType, cubeScore);
                    }
                }
                
                f_numTeams = Convert.ToInt32(r.ReadByte());
                for (int i = 0; i < f_numTeams; i++)
                {
                    var team = Convert.ToInt32(r.ReadByte());
                    var levelScore = r.ReadUInt32();
                    playerLevelScores.Add(team, levelScore);
                }
            }
        }
    }
}
