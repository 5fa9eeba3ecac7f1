using System.Collections.Generic;
using UnityEngine;

// ReSharper disable once CheckNamespace
internal sealed class CubeBoundsCache
{
    [global::Svelto.IoC.Inject(true)]
    public IMachineMap machineMap
    {
        private get;
        set;
    }

    private readonly MachineScale.MachineScaleData _scaleData = MachineScale.Get(TargetType.Player);
    private Dictionary<CubeTypeID, CubeExtentBounds> _cubeBounds = new Dictionary<CubeTypeID, CubeExtentBounds>();

    public CubeExtentBounds GetCubeBounds(InstantiatedCube cube)
    {
        CubeTypeID cubeType = cube.persistentCubeData.cubeType;
        if(!this._cubeBounds.ContainsKey(cubeType))
        {
            // Only the first cube seen of each type is measured; its collider extents then stand
            // for every cube of that type.
            AddCubeCache(cubeType, cube);
        }

        //Get bounds.
        CubeExtentBounds returnBounds = new CubeExtentBounds(this._cubeBounds[cubeType]);

        // Reapplies this cube's rotation, undoing the inverse stored when the type was cached.
        Quaternion rotation = CubeData.IndexToQuat(cube.rotationIndex);
        returnBounds.lowerBound = new Int3(rotation * returnBounds.lowerBound.ToVector3());
        returnBounds.upperBound = new Int3(rotation * returnBounds.upperBound.ToVector3());
        return returnBounds;
    }

    private void AddCubeCache(CubeTypeID cubeType, InstantiatedCube cube)
    {
        //If we don't already have a cube get it.
        GameObject cubeObj = this.machineMap.GetCubeAt(cube.gridPos);
        // GetComponentsInChildren also returns colliders on the cube's root object.
        var colliders = cubeObj.GetComponentsInChildren<Collider>();
        var bounds = new CubeExtentBounds();
        

        // fetch all colliders, grab the bounds of each
        // convert that to grid position
        // expand bounds to encompass all colliders
        foreach (var col in colliders)
        {
            Int3 min, max;
            GridScaleUtility.MinMaxBoundsToGrid(cubeType, col.bounds, _scaleData, out min, out max);

            for (int i = 0; i < 3; i++)
            {
                bounds.lowerBound[i] = Mathf.Min(bounds.lowerBound[i], min[i]);
                bounds.upperBound[i] = Mathf.Max(bounds.upperBound[i], max[i]);
            }
        }

        //baseline bounds to be relative zero.
        bounds.lowerBound = bounds.lowerBound - (Int3)cube.gridPos;
        // Example: colliders covering cells (4,2,7) to (5,2,7) on a cube at (4,2,7) give lower
        // (0,0,0) and upper (1,0,0).
        bounds.upperBound = bounds.upperBound - (Int3)cube.gridPos;

        //Cache inverse rotation basis the bounds so we don't need to rotate bounds every time we check a map.
        Quaternion inverseRotation = Quaternion.Inverse(CubeData.IndexToQuat(cube.rotationIndex));
        bounds.lowerBound = new Int3(inverseRotation * bounds.lowerBound.ToVector3());
        bounds.upperBound = new Int3(inverseRotation * bounds.upperBound.ToVector3());

        this._cubeBounds[cubeType] = bounds;
    }
}
