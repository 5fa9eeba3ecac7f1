using System;
using Svelto.IoC;

namespace Mothership
{
    /// <summary>
    /// Builds a garage robot in the editor from its model, cube by cube. A cube's rotation index
    /// holds the face pointing up (index / 4) and the turn about it (index % 4).
    /// </summary>
    internal sealed class MachineEditorBuilder
    {
        [Inject(true)]
        internal IMachineBuilder machineBuilder { private get; set; }

        public event Action OnMachineBuilt = delegate { };

        public void BuildMachineInGarage(uint garageSlot, MachineModel model, Action onSuccess)
        {
            for (int i = 0; i < model.DTO.Count; i++)
            {
                CubeData cube = model.DTO[i];
                machineBuilder.PlaceCubeDirect(cube.gridLocation, (CubeFace)(cube.rotationIndex / 4), (CubeTypeID)cube.iID, cube.rotationIndex % 4);
            }

            OnMachineBuilt();
            if (onSuccess != null)
                onSuccess();
        }
    }
}
