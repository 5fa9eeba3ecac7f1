/*
 * Wraps one Unity Bounds value, created as a default box at construction.
 */
namespace Simulation
{
using UnityEngine;

internal sealed class MachineBounds
{
	public Bounds bounds;

    public MachineBounds()
    {
        bounds = new Bounds();
    }
}
}
