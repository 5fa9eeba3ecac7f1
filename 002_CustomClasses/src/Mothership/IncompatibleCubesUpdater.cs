/*
 * Tracks which cubes on the machine can't be used on a megabot, and sets their CubeColorUpdater
 * flag while a megabot pilot seat is present. Add and remove events from the machine map drive it.
 * Adding or removing a megaseat rescans every instantiated cube, while other cubes are checked or
 * dropped one at a time. Callers can read the list and can bracket their own bulk removal with
 * ExternallyRemovingCubes and ClearIncompatibleCubes.
 */
using Svelto.IoC;
using UnityEngine;
using Svelto.DataStructures;

namespace Mothership
{
    internal sealed class IncompatibleCubesUpdater: IInitialize
    {
        [Inject(true)] public IMachineMap          machineMap { private get; set; }
        [Inject(true)] public CubeRatingData       cubeRating { private get; set; }
        
        FasterList<InstantiatedCube> _incompatibleCubes = new FasterList<InstantiatedCube>();
        /// <summary>
        /// Number of megaseats on the machine. It is a count rather than a flag, so removing one of
        /// two megaseats keeps the restriction in place.
        /// </summary>
        int _megaseatCount;
        /// <summary>
        /// While this is set, removing an ordinary cube leaves _incompatibleCubes unchanged;
        /// ClearIncompatibleCubes resets it.
        /// </summary>
        bool _externallyRemovingCubes;

        #region IInitialize
        public void OnDependenciesInjected()
        {
            machineMap.OnAddCubeAt    += HandleOnAddCube;
            machineMap.OnRemoveCubeAt += HandleOnRemoveCube;
        }
        #endregion

        #region Signal Handlers
        void HandleOnAddCube(Byte3 pos, MachineCell cell)
        {
            if (IsMegaseat(cell))
            {
                _megaseatCount++;
                // A full rescan is needed here, since cubes placed before the first megaseat were
                // never checked.
                MarkIncompatibleCubes();
            }
            else if (IsAMegaseatPresent())
            {
                if (cubeRating.IsIncompatibleWithMegabot(cell.info.persistentCubeData.cubeType))
                    SetIncompatible(cell.info, cell.info.gridPos);
            }
        }

        void HandleOnRemoveCube(Byte3 pos, MachineCell cell)
        {
            if (IsMegaseat(cell))
            {
                _megaseatCount--;
                // Rescans after the count drops. When the count reaches zero, SetIncompatible
                // writes false to each incompatible cube's flag and adds nothing, so the list ends
                // up empty.
                MarkIncompatibleCubes();
            }
            else if (!_externallyRemovingCubes && _incompatibleCubes.Count > 0)
            {
                _incompatibleCubes.Remove(cell.info);
            }
        }
        #endregion

        #region Private Methods
        bool IsMegaseat(MachineCell cell)
        {
            CubeTypeID cubeType = cell.info.persistentCubeData.cubeType; 
            // Both checks must hold: a pilot seat that is not a megabot part, or a megabot part
            // that is not a seat, does not count.
            return cubeRating.IsPilotSeat(cubeType) && cubeRating.IsMegabot(cubeType);
        }

        void MarkIncompatibleCubes()
        {
            // The list is cleared first so the rescan rebuilds it from scratch instead of adding
            // duplicates.
            _incompatibleCubes.Clear();

            var cubes = machineMap.GetAllInstantiatedCubes();

            foreach (var cube in cubes)
            {
                if (cubeRating.IsIncompatibleWithMegabot(cube.persistentCubeData.cubeType))
                    SetIncompatible(cube, cube.gridPos);
            }
        }

        void SetIncompatible(InstantiatedCube cube, Byte3 gridPos)
        {
            // Verify that a cube is at this grid pos before looking up the game object
            GameObject cubeObject = machineMap.GetCubeAt(gridPos);
            if (cubeObject != null)
            {
                // The flag mirrors whether a megaseat is present right now, so the same call both
                // sets and clears the highlight.
                cubeObject.GetComponent<CubeColorUpdater>().isIncompatibleWithMegabot = IsAMegaseatPresent();
            }

            // If there is no mega ANYMORE, there are no incompatible cubes anymore in this machine.
            if (IsAMegaseatPresent())
                _incompatibleCubes.Add(cube);
        }
        #endregion

        public bool AreCubesIncompatible()                                     { return _incompatibleCubes.Count > 0; }
        public bool IsAMegaseatPresent()                                       { return _megaseatCount > 0; }
        public FasterReadOnlyList<InstantiatedCube> GetIncompatibleCubes()     { return _incompatibleCubes.AsFasterReadOnly(); }
        public void ExternallyRemovingCubes()                                  { _externallyRemovingCubes = true; }

        public void ClearIncompatibleCubes()
        {
            _incompatibleCubes.Clear();
            _externallyRemovingCubes = false;
        }
    }
}
