/*
 * Debug aid that, while displayConnectedCubes is set, draws lines from this object's position to
 * the cubes connected to its machine cell and to that cell's open connection points. Each frame it
 * maps the position to a grid cell through the machine map. It then draws neighbours in magenta
 * and attach points in green. Each line lasts one frame and is drawn without depth testing.
 */
using System.Collections.Generic;
using Svelto.DataStructures;
using Svelto.IoC;
using UnityEngine;

public sealed class DebugTestConnectionPoints : MonoBehaviour
{
    public bool displayConnectedCubes = false;
    private Transform T;

    [Inject(true)]
    internal IMachineMap machineMap { private get; set; }

    private void Awake()
    {
        T = transform;
    }

    void Update()
    {
        if (displayConnectedCubes)
        {
            Vector3 pos = T.position;
            TargetType type = TargetType.Player;
            if (!WorldSwitching.isMothership)
            {
                // Outside the mothership, the grid scale depends on the target type read from this
                // object's layer. Neighbour positions below are always scaled as Player.
                type = LayerToTargetType.Types[gameObject.layer];
            }

            Int3 gridPos = GridScaleUtility.WorldToGrid(pos, type);
            MachineCell cell = machineMap.GetCellAt(gridPos);

            Quaternion rot = CubeData.IndexToQuat(cell.info.rotationIndex);

            FasterList<CubeNodeInstance> neighbours = cell.info.cubeNodeInstance.GetNeighbours();
            for (int i = 0; i < neighbours.Count; i++)
            {
                CubeNodeInstance neighbour = neighbours[i];

                Vector3 neighbourPos =
                    GridScaleUtility.WorldScale(neighbour.instantiatedCube.gridPos, TargetType.Player);
                neighbourPos += GridScaleUtility.WorldScale(Vector3.one * 0.5f, TargetType.Player);

                Debug.DrawLine(pos, neighbourPos, Color.magenta, 0, false);
            }

            List<ConnectionPoint> availableConnectionPoints =
                cell.info.cubeNodeInstance.GetAdjacentCubeLocations();

            for (int i = 0; i < availableConnectionPoints.Count; i++)
            {
                ConnectionPoint attachPoint = availableConnectionPoints[i];

                // Offset and direction are given in cube space, so the cell's rotation is applied
                // before scaling.
                Vector3 offset =
                    GridScaleUtility.WorldScale(rot * attachPoint.offset, TargetType.Player);
                Vector3 direction =
                    GridScaleUtility.WorldScale(rot * attachPoint.direction, TargetType.Player);


                Debug.DrawLine(pos, pos + offset, Color.green, 0, false);
                Debug.DrawLine(pos + offset, pos + offset + direction, Color.green, 0, false);
            }
        }
    }
}
