/*
 * Holds the cubes removed at once by one shooter's hit on one player, and acts as a half-second
 * countdown.
 */
using Svelto.DataStructures;
using UnityEngine;

internal sealed class DestructionBatch
{
    public int shooterId;
    public int hitPlayerId;
    public FasterList<InstantiatedCube> cubesRemovedInstantly; 
    private float _timeRemaining;

    public DestructionBatch(int _shooterId, int _hitPlayerId, FasterList<InstantiatedCube> _cubesRemovedInstantly)
    {
        shooterId = _shooterId;
        hitPlayerId = _hitPlayerId;
        cubesRemovedInstantly = _cubesRemovedInstantly;
        _timeRemaining = 0.5f;
    }

    public bool CheckIsBatchReady()
    {
        // Each call uses up the current frame's delta time, so it should be called once per frame.
        // For example, at 0.1 s per frame it first returns true on the sixth call.
        _timeRemaining -= Time.deltaTime;

        if (_timeRemaining < 0.0f)
        {
            return true;
        }

        return false;
    }
}
