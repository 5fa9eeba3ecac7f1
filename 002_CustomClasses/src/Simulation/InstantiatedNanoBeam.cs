/*
 * A nano beam weapon record that passes its range and per-second damage to the base with the
 * NanoBeam category and also keeps a healing rate. The getters return the values exactly as they
 * were given to the constructor.
 */
namespace Simulation
{
    internal sealed class InstantiatedNanoBeam : InstantiatedWeapon
    {
        private int _maxHealingPerSecond;
        private int _maxDamagePerSecond;

        public InstantiatedNanoBeam(float maxRange, int maxDamagePerSecond, int maxHealingPerSecond) : base(maxRange, 0f, maxDamagePerSecond, WeaponCategory.NanoBeam)
        {
            _maxHealingPerSecond = maxHealingPerSecond;
            _maxDamagePerSecond = maxDamagePerSecond;
        }

        public int GetMaxDamagePerSecond()
        {
            return _maxDamagePerSecond;
        }

        public int GetMaxHealingPerSecond()
        {
            return _maxHealingPerSecond;
        }
    }
}
