/*
 * Stores the latest raycast hit on a cube with its cell position and cube, and raises
 * OnInfoUpdated once UpdateInfo has replaced all three.
 */
using UnityEngine;

namespace Mothership
{
    internal sealed class CubeRaycastInfo
    {
        /// <summary>
        /// The empty default handler lets the event be raised even with no subscribers.
        /// </summary>
        public event System.Action OnInfoUpdated = () => { };

        internal RaycastHit hit { get; private set; }

        internal Byte3 hitCellPosition { get; private set; }

        internal InstantiatedCube hitCube { get; private set; }

        internal void UpdateInfo(RaycastHit hit, Byte3 hitCellPosition, InstantiatedCube hitCube)
        {
            this.hit = hit;
            this.hitCube = hitCube;
            this.hitCellPosition = hitCellPosition;

            OnInfoUpdated();
        }
    }
}
