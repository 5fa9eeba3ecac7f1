/*
 * A tesla ram record with a fixed range argument of 5.
 */
namespace Simulation
{
    internal sealed class InstantiatedTeslaRam : InstantiatedWeapon
    {
        internal InstantiatedTeslaRam(int maxDamage) : base(5, 0f, maxDamage, WeaponCategory.TeslaRam)
        {

        }
    }
}
