/// <summary>
/// Custom tag values with sparse, explicit int codes; None is 0.
/// </summary>
public enum CustomTagEnum : int
{
    None = 0,
    DontTeamColor = 16,
    MetalCollisionAudio = 316,
    MetalCollisionAudioAndHitParticle = 317,
    CustomCubeGameObject = 1024,
    UseGoldWeaponEffects = 1200,
    AprilFoolsWeaponPlasmaTX2 = 4097,
}
