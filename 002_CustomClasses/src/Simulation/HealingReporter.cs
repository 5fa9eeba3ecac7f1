using System;
using Svelto.DataStructures;

namespace Simulation
{
    /// <summary>
    /// Events for cubes that were healed or brought back on a robot, with who healed them.
    /// </summary>
    internal sealed class HealingReporter
    {
        public event Action<int, int, FasterList<InstantiatedCube>, TargetType> OnPlayerCubesHealed = delegate { };
        public event Action<int, int, FasterList<InstantiatedCube>, TargetType> OnPlayerCubesRespawned = delegate { };

        public void ReportCubesHealed(int shooterId, int healedPlayerId, FasterList<InstantiatedCube> cubes, TargetType shooterTargetType)
        {
            OnPlayerCubesHealed(shooterId, healedPlayerId, cubes, shooterTargetType);
        }

        public void ReportCubesRespawned(int shooterId, int healedPlayerId, FasterList<InstantiatedCube> cubes, TargetType shooterTargetType)
        {
            OnPlayerCubesRespawned(shooterId, healedPlayerId, cubes, shooterTargetType);
        }
    }
}
