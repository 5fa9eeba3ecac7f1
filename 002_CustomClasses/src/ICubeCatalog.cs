using System;
using System.Collections.Generic;
using UnityEngine;

public interface ICubeCatalog
{
    List<CubeTypeID> cubeKeys { get; }

    /// <summary>
    /// Looks up the data for a cube type; the catalog's keys are listed in cubeKeys.
    /// </summary>
    CubeTypeData CubeTypeDataOf(CubeTypeID index);

    CubeTypeID GetCubeType(string cubeName);
    CubeTypeID GetCubeType(GameObject cubeObject);

    /// <summary>
    /// Returns true if the given cube type is valid, ie, exists in the catalog and is not CubeTypeID.Undefined
    /// </summary>
    bool IsCubeValid(CubeTypeID type);

    bool IsCubeAlwaysUnlocked(CubeTypeID type);

    /// <summary>
    /// For any given cube, returns either itself if it's already unlocked or the direct requirement if it is locked
    /// </summary>
    CubeTypeID GetUnlockingCube(CubeTypeID type);

    /// <summary>
    /// Code that needs cube data at startup should defer through this instead of assuming the
    /// catalog is already loaded.
    /// </summary>
    void RunWhenCubeCatalogReady(Action onReady);
}
