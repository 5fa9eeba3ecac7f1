/*
 * Collects distinct cube ids in a set, ignoring every Add while in singleplayer.
 */
using System;
using System.Collections.Generic;

namespace CustomClasses
{
    class UsedCubesList
    {
        internal HashSet<uint> usedCubeIdsList = new HashSet<uint>();

        public void Add(uint cubeId)
        {
            if (WorldSwitching.IsSingleplayer())
                return;

            // Duplicates are stored once.
            if (!usedCubeIdsList.Contains(cubeId))
                usedCubeIdsList.Add(cubeId);
        }
    }
}
