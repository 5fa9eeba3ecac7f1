/*
 * Serializable settings for one AI bot: its machine object, speed and turning limits, and
 * shooting, class and armour data. It also holds a cube list that is built on first use, and a
 * custom model that is returned only when isCustom is set.
 */
using UnityEngine;

namespace Simulation
{
    [System.Serializable]
    public sealed class AIBot
    {
        public GameObject Machine;
        public bool LargeMachine;
        public AIShootingInfo ShootingInfo;
        public RobotClass robotClass;
        public WeaponCategory weaponCategory;
        public int armourTier = 0;
        public string botName = "bot";
        public float MaxSafeSpeed = 25f;
        public float MaxTurningSpeed = 90f;

        CubeInstance[] _cubeCache = null;

        internal int cubeReplacerId = 1;
        internal bool isCustom = false;
        internal MachineModel customModel = null;

        /// <summary>
        /// On the first call this collects every CubeInstance under Machine, inactive ones
        /// included, and later calls return that same array, so cubes added afterwards are never
        /// seen.
        /// </summary>
        public CubeInstance[] GetCubes()
        {
            if (_cubeCache == null)
            {
                _cubeCache = Machine.GetComponentsInChildren<CubeInstance>(true);
            }
            return _cubeCache;
        }

        internal MachineModel CustomMachineModel()
        {
            if (isCustom)
            {
                return customModel;
            }
            return null;
        }
    }
}
