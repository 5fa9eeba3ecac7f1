/// <summary>
/// Rail gun weapon description with the given range and damage, and no splash.
/// </summary>
class InstantiatedRailGun : InstantiatedWeapon
{
    public InstantiatedRailGun(float maxRange, int maxDamageInflicted): base(maxRange, 0.0f, maxDamageInflicted, WeaponCategory.RailGun) {}
}
