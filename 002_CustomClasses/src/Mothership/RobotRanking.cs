/*
 * Keeps a running robot ranking and CPU total as the sum of per-cube ratings from CubeRatingData,
 * and broadcasts both to listeners after every change. The first built machine triggers a full
 * recount over all instantiated cubes. After that, cube placement and deletion adjust the totals
 * step by step. The ranking holds double.MaxValue until that first recount, and this tells a new
 * listener whether it gets an immediate replay.
 */
using System;
using System.Collections.Generic;
using Svelto.Context;
using Svelto.IoC;

namespace Mothership
{
    internal sealed class RobotRanking : IWaitForFrameworkDestruction, IWaitForFrameworkInitialization, IRobotRanking
    {
        [Inject(true)]
        internal IMachineBuilder machinePlacer
        {
            private get;
            set;
        }

        [Inject(true)]
        internal MachineEditorBuilder machineBuilder
        {
            private get;
            set;
        }

        [Inject(true)]
        internal IMachineMap machineMap
        {
            private get;
            set;
        }

        [Inject(true)]
        internal CubeRatingData cubeRating
        {
            private get;
            set;
        }

        /// <summary>
        /// Starts as an empty lambda so it can be invoked without a null check, even when no
        /// listener is attached.
        /// </summary>
        Action<float, uint> OnCurrentDataChanged = (float a, uint b) => { };
        double _currentRobotRanking = double.MaxValue;
        uint _currentCPU = 0;


        public void OnFrameworkInitialized()
        {
            machinePlacer.OnPlaceCube += AddCubeAndUpdateRanking;
            machinePlacer.OnDeleteCube += RemoveCubeAndUpdateRanking;
            machineBuilder.OnMachineBuilt += OnInitialMachineBuilt;
        }

        public void OnFrameworkDestroyed()
        {
            machinePlacer.OnPlaceCube -= AddCubeAndUpdateRanking;
            machinePlacer.OnDeleteCube -= RemoveCubeAndUpdateRanking;
            machineBuilder.OnMachineBuilt -= OnInitialMachineBuilt;
        }

        public void AddCurrentRankingChangedListener(Action<float, uint> action)
        {
            OnCurrentDataChanged += action;

            // The current totals are replayed to the new listener only after a recount has
            // happened. Before that, the listener waits for the first broadcast.
            if (_currentRobotRanking != double.MaxValue)
            {
                action((float)_currentRobotRanking, _currentCPU);
            }
        }

        public void RemoveCurrentRankingChangedListener(Action<float, uint> action)
        {
            OnCurrentDataChanged -= action;
        }

        /// <summary>
        /// Returns a robot ranking if a particular cube is added to the current machine
        /// </summary>
        public void GetRobotRankingWithCube(CubeTypeID cubeId, out float newRanking, out uint newCPU)
        {
            // Reads the current totals without changing them and without rounding. For example, a
            // ranking of 12.5 and a CPU of 40, plus a cube rated 0.75 with 3 CPU, give 13.25 and
            // 43.
            float addedRating = cubeRating.GetCubeRobotRating(cubeId);
            newRanking = (float)_currentRobotRanking + addedRating;

            uint addedCpu = cubeRating.GetCubeCPURating(cubeId);
            newCPU = _currentCPU + addedCpu;
        }

        public void CalculateRobotRanking()
        {
            // Both totals are reset before summing, so a recount never adds onto stale values.
            _currentRobotRanking = 0;
            _currentCPU = 0;

            ICollection<InstantiatedCube> instantiatedCubes = machineMap.GetAllInstantiatedCubes();
            foreach (var cube in instantiatedCubes)
            {
                AddCube(cube);
            }

            OnCurrentDataChanged((float)_currentRobotRanking, _currentCPU);
        }

        private void AddCubeAndUpdateRanking(InstantiatedCube cube)
        {
            AddCube(cube);

            OnCurrentDataChanged((float)_currentRobotRanking, _currentCPU);
        }

        private void AddCube(InstantiatedCube cube)
        {
            var cubeTypeId = cube.persistentCubeData.cubeType;
            float addRating = cubeRating.GetCubeRobotRating(cubeTypeId);
            uint addCpu = cubeRating.GetCubeCPURating(cubeTypeId);
            _currentRobotRanking += addRating;
            // Rounding to two decimals after each step keeps floating-point drift from building up
            // over many adds and removes. For example, 0.1 + 0.2 is stored as 0.3.
            _currentRobotRanking = System.Math.Round(_currentRobotRanking, 2);
            _currentCPU += addCpu;
        }

        private void RemoveCubeAndUpdateRanking(InstantiatedCube cube)
        {
            var cubeTypeId = cube.persistentCubeData.cubeType;
            float removeRating = cubeRating.GetCubeRobotRating(cubeTypeId);
            uint removeCpu = cubeRating.GetCubeCPURating(cubeTypeId);
            _currentRobotRanking -= removeRating;
            _currentRobotRanking = System.Math.Round(_currentRobotRanking, 2);
            _currentCPU -= removeCpu;
            OnCurrentDataChanged((float)_currentRobotRanking, _currentCPU);
        }

        /// <summary>
        /// Unsubscribes itself after the first full recount. Later machine builds do not trigger
        /// recounts, and the totals follow cube events only.
        /// </summary>
        private void OnInitialMachineBuilt()
        {
            CalculateRobotRanking();

            machineBuilder.OnMachineBuilt -= OnInitialMachineBuilt;
        }
    }
}
