using Svelto.DataStructures;
using Svelto.IoC;
using UnityEngine;

namespace Mothership
{
    /// <summary>
    /// Tints the editor robot's cubes by how damaged they are: a cube at full health shows its own
    /// colour, a cube near destruction shows almost damagedColour.
    /// </summary>
    internal sealed class MachineEditorBatcher
    {
        static readonly Color damagedColour = new Color(0.25f, 0.25f, 0.25f, 1f);

        [Inject(true)]
        internal IMachineMap machineMap { private get; set; }

        public void UpdateDamagedColor(InstantiatedCube cube)
        {
            MachineCell cell = machineMap.GetCellAt(cube.gridPos);
            if (cell == null || cell.gameObject == null)
                return;

            float health = cube.totalHealth > 0 ? Mathf.Clamp01((float)cube.health / cube.totalHealth) : 1f;
            Color tint = Color.Lerp(damagedColour, Color.white, health);
            foreach (Renderer renderer in cell.gameObject.GetComponentsInChildren<Renderer>())
                renderer.material.color = tint;
        }

        public void UpdateDamagedColor(FasterList<InstantiatedCube> cubes)
        {
            for (int i = 0; i < cubes.Count; i++)
                UpdateDamagedColor(cubes[i]);
        }
    }
}
