/*
 * Holds one placed cube of a machine: its GameObject, cube info, grid position and centre flag.
 * Equals compares the cached hash of the position, and GetHashCode returns that same hash, so
 * cells are matched by position alone, never by GameObject or info.
 */
using System;
using UnityEngine;

internal sealed class MachineCell : IEquatable<MachineCell>
{
    public GameObject gameObject { get; private set; }
    public Byte3 pos
    {
        get
        {
            return _pos;
        }
    }
    public InstantiatedCube info { get; private set; }
    public bool centreCell { get; private set; }

    public int x { get { return pos.x; } }
    public int y { get { return pos.y; } }
    public int z { get { return pos.z; } }

    readonly Byte3 _pos;
    /// <summary>
    /// Cached at construction so equality checks don't recompute the position hash.
    /// </summary>
    readonly int _posHash;

    public MachineCell(GameObject go, InstantiatedCube cubeInfo, Byte3 pos, bool centre)
    {
        gameObject = go;
        centreCell = centre;
        info = cubeInfo;
        _pos = pos;
        _posHash = pos.GetHashCode();
    }

    /// <summary>
    /// A cell flagged as centre still reports false once its GameObject is null, for example after
    /// Unity destroys it.
    /// </summary>
    public bool IsCentreCell()
    {
        return gameObject != null && centreCell;
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;

        var item = obj as MachineCell;

        if (item == null)
            return false;

        return _posHash == item._posHash;
    }

    public bool Equals(MachineCell other)
    {
        if (other == null)
            return false;

        return (_posHash == other._posHash);
    }

    public override int GetHashCode()
    {
        return _pos.GetHashCode();
    }
}
