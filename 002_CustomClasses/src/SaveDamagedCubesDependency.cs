/*
 * Payload of damaged cube healths keyed by uint plus a destroyed flag. The constructor guarantees
 * an empty, non-null dictionary.
 */
using System.Collections.Generic;

internal class SaveDamagedCubesDependency
{
    public bool isDestroyed;
    public Dictionary<uint, uint> cubesDamagedHealths;

    public SaveDamagedCubesDependency()
    {
        //defaults init
        isDestroyed = false;
        cubesDamagedHealths = new Dictionary<uint, uint>();
    }
}
