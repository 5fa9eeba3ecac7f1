using System;
using System.Collections.Generic;
using Svelto.IoC;

namespace CustomClasses
{
    /// <summary>
    /// Shifts the whole robot in the garage grid: every cube is taken out and put back at its
    /// position plus the translation, keeping its type, up direction and rotation.
    /// </summary>
    internal sealed class MachineMover
    {
        [Inject] internal IMachineBuilder machineBuilder { private get; set; }

        public event Action<Int3> OnMachineMoved;

        public void MoveValidCubesSilently(ICollection<InstantiatedCube> cubes, Int3 translation)
        {
            var moved = new List<InstantiatedCube>(cubes);

            foreach (var cube in moved)
                machineBuilder.RemoveCube(cube);

            foreach (var cube in moved)
                machineBuilder.PlaceCubeDirect((Int3)cube.gridPos + translation, cube.mothershipUndoData.cubeUpDirection,
                    cube.CubeType, cube.mothershipUndoData.cubeRotationAmount);

            if (OnMachineMoved != null)
                OnMachineMoved(translation);
        }
    }
}
