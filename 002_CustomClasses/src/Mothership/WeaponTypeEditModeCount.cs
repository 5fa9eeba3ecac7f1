using System.Collections.Generic;
using Svelto.Context;
using Svelto.IoC;

namespace Mothership
{
    /// <summary>
    /// Counts the weapon cubes of the robot in the editor by category, as cubes are placed and
    /// deleted. The robot's weapon type is the category it has most cubes of.
    /// </summary>
    internal sealed class WeaponTypeEditModeCount : IInitialize, IWaitForFrameworkDestruction
    {
        [Inject(true)] internal IMachineBuilder machineBuilder { private get; set; }
        [Inject(true)] internal CubeCatalog cubeCatalog { private get; set; }

        readonly Dictionary<WeaponCategory, int> _counts = new Dictionary<WeaponCategory, int>();

        public void OnDependenciesInjected()
        {
            machineBuilder.OnPlaceCube += HandleOnPlaceCube;
            machineBuilder.OnDeleteCube += HandleOnDeleteCube;
        }

        public void OnFrameworkDestroyed()
        {
            machineBuilder.OnPlaceCube -= HandleOnPlaceCube;
            machineBuilder.OnDeleteCube -= HandleOnDeleteCube;
        }

        public WeaponCategory GetWeaponTypeUsed()
        {
            WeaponCategory used = WeaponCategory.NotAWeapon;
            int most = 0;
            foreach (KeyValuePair<WeaponCategory, int> count in _counts)
            {
                if (count.Value > most)
                {
                    most = count.Value;
                    used = count.Key;
                }
            }
            return used;
        }

        void HandleOnPlaceCube(InstantiatedCube cube)
        {
            Count(cube, 1);
        }

        void HandleOnDeleteCube(InstantiatedCube cube)
        {
            Count(cube, -1);
        }

        void Count(InstantiatedCube cube, int change)
        {
            WeaponCategory category = InstantiatedWeapon.GetWeaponType(cube.CubeType.ID, cubeCatalog);
            if (category == WeaponCategory.NotAWeapon)
                return;

            int count;
            _counts.TryGetValue(category, out count);
            _counts[category] = count + change;
        }
    }
}
