/*
 * Replacement cube IDs for four basic shape slots plus a map from old cube ID to new, built from
 * explicit values or copied from another profile.
 */
using System.Collections.Generic;

namespace CustomClasses.PracticeMode
{
    public class CubeReplacementProfile
    {
        public uint Cube, Prism, Tetra, Inner;
        
        public Dictionary<uint, uint> AdditionalReplacements = new Dictionary<uint, uint>();

        public CubeReplacementProfile(CubeReplacementProfile copyFrom)
        {
            this.Cube = copyFrom.Cube;
            this.Prism = copyFrom.Prism;
            this.Tetra = copyFrom.Tetra;
            this.Inner = copyFrom.Inner;

            // Entries go into this profile's own dictionary, so later edits to either map do not
            // reach the other.
            foreach (var kv in copyFrom.AdditionalReplacements)
                AddAdditional(kv.Key, kv.Value);
        }
        public CubeReplacementProfile(uint cube, uint prism, uint tetra, uint inner)
        {
            this.Cube = cube;
            this.Prism = prism;
            this.Tetra = tetra;
            this.Inner = inner;
        }

        public CubeReplacementProfile AddAdditional(uint oldID, uint newID)
        {
            // A repeated old ID overwrites its entry; returning this allows chained calls.
            AdditionalReplacements[oldID] = newID;
            return this;
        }
    }
}
