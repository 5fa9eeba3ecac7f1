/// <summary>
/// Plasma cannon weapon whose constructor passes range, splash range and damage to the base along
/// with the PlasmaCannon category.
/// </summary>
class InstantiatedPlasmaCannon : InstantiatedWeapon
{
	public InstantiatedPlasmaCannon(float projectileSpeed,
	                                float maxRange,
	                                float maxProjectilDuration,
	                                float maxSplashRange,
	                                int maxDamageInflicted):base(maxRange, maxSplashRange, maxDamageInflicted, WeaponCategory.PlasmaCannon)
	{
	}
}
