/*
 * Holds a selected cube type and a rotation, plus an event that passes a CubeTypeID.
 */
using System;

public interface ICubeHolder
{
    CubeTypeID selectedCubeID { get; set; }

    int currentRotation { get; set; }

    event Action<CubeTypeID> OnCubeSelectedChanged;
}
