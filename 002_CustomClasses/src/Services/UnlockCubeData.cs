/*
 * Plain data holder with a success flag, a uint-to-uint dictionary and a uint array.
 */
using System.Collections.Generic;

namespace Services
{
	sealed class UnlockCubeData
    {
        public bool success;
        public Dictionary<uint, uint> techPointBalance;
        public uint[] unlockedCubes;
    }
}
