/// <summary>
/// Ids of the player modifiers weapons read (see PlayerModifierContainer): damage factors and the
/// pitch of impact sounds. Ids group by hundred thousand: 110000s damage, 140000s mastery effects.
/// </summary>
internal static class ModifierAspect
{
	public const int StatFactorShipAndWeapon = 110000;
	public const int Strength_SmgWeapon = 111000;
	public const int Strength_WeaponRange = 112000;
	public const int MasteryEffects_VocationWeaponImpactPitch = 140000;
	public const int MasteryEffects_VocationWeaponShieldImpactPitch = 140001;
}
