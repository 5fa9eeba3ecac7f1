/*
 * Reads a count followed by that many uint key and value pairs from a message and returns the
 * index just past them.
 */
using System.Collections.Generic;

namespace Services.Web
{
    sealed class TechPointsRequestParser
    {
        public static uint ParseTechPointMessage(PlayerIOClient.Message mex, uint startIndex, out Dictionary<uint, uint> tierTechPoints)
        {
            int dictCount = mex.GetInt(startIndex++);
            tierTechPoints = new Dictionary<uint, uint>(dictCount);

            for (int i = 0; i < dictCount; i++)
                tierTechPoints.Add(mex.GetUInt(startIndex++), mex.GetUInt(startIndex++));

            return startIndex;
        }
    }
}
