/// <summary>
/// Laser cannon weapon description with the given range and damage, and no splash.
/// </summary>
class InstantiatedLaser : InstantiatedWeapon
{
    public InstantiatedLaser(float maxRange, int maxDamageInflicted) : base(maxRange, 0.0f, maxDamageInflicted, WeaponCategory.LaserCannon) { }
}
