/*
 * Plain holder for a machine's seat, size, offsets, centre values and cube bounds, plus a list of
 * arbitrary manager objects that AddManager appends to.
 */
using UnityEngine;

sealed internal class MachineInfo
{
    public Transform DrivingSeat;

    public bool hasMegaseat;

    public Vector3 InitialCenterOfMass;

    public float MachineSize;
    public float MachineHeight;
    public float MachineTopOffset;
    public float MachineBottomOffset;
    public float MachineBackOffset;

    public float MachineCOMTopOffset;
    public float MachineCOMBottomOffset;
    public Vector3 MachineCenter;

    public int maxCubeY = 0;
    /// <summary>
    /// The minimums start high at 255 and the maximum starts at 0.
    /// </summary>
    public int minCubeY = 255;
    public int minCubeZ = 255;

    internal readonly Svelto.DataStructures.FasterList<object> managers = new Svelto.DataStructures.FasterList<object>();

    internal void AddManager(object manager) { managers.Add(manager); }
};
