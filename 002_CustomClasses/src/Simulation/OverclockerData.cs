/*
 * Holds the loaded overclock level table, keyed by level id, and the advancement tuning values;
 * both are set by OverclockerAdvancementManager's load handlers. SetLevelData also records the
 * largest level key. That record starts at 0 and only rises, so it keeps the highest key seen
 * across all calls.
 */
using System.Collections.Generic;

namespace Simulation
{
    internal sealed class OverclockerData
    {
        private Dictionary<uint, OverclockerLevelData> _overclockerLevelData;
        private OverclockerAdvancementData _overclockerAdvancementData;
        private uint _highestIndex;

        public OverclockerAdvancementData GetOverclockerAdvancementData()
        { 
            return _overclockerAdvancementData;
        }

        public ICollection<uint> GetAllOverclockerLevelKeys()
        {
            return _overclockerLevelData.Keys;
        }

        /// <summary>
        /// Uses the dictionary indexer, so an unknown level id throws.
        /// </summary>
        public OverclockerLevelData GetOverclockerData(uint level)
        {
            return _overclockerLevelData[level];
        }
        public void SetAdvancementData(OverclockerAdvancementData overclockerAdvancementData)
        {
            _overclockerAdvancementData = overclockerAdvancementData;
        }


        public void SetLevelData(Dictionary<uint, OverclockerLevelData> levelData)
        {
            foreach (var id in levelData.Keys)
            {
                if (id > _highestIndex)
                {
                    _highestIndex = id;
                }
            }

            _overclockerLevelData = levelData;
        }

        public uint GetHighestIndex()
        {
            return _highestIndex;
        }
    }
}
