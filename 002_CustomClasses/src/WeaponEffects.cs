/// <summary>
/// Plain serializable container of the visual and audio settings for a weapon's fire: muzzle flash
/// prefabs and their locations, camera shake strength and duration, a delay for a second effect,
/// and named sound events for firing and for each kind of impact.
/// </summary>
[System.Serializable]
public sealed class WeaponEffects
{	
	public UnityEngine.GameObject MuzzleFlashPrefab;
	public UnityEngine.GameObject MuzzleFlashPrefab_E;

	public UnityEngine.Transform MuzzleFlashLocation;
	public UnityEngine.Transform SecondMuzzleFlashLocation;
	public float CameraShakeDuration = 0.0f;
	public float CameraShakeMag = 0.0f;
	public float SecondEffectDelay = 0.0f;
	
	#region Sound
	public string AudioFire = "KUB_DEMO_fabric_LaserCannon_lvl01_Fire";
	public string AudioImpactCube = "KUB_DEMO_fabric_LaserCannon_lvl01_Impact_kube";
	public string AudioImpactPlayerCube = "KUB_DEMO_fabric_LaserCannon_lvl01_Impact_kube";
	public string AudioImpactElectroplate = "KUB_kube_elecplate_hit";
    public string AudioImpactFeedbackElectroplate = "KUB_kube_elecplate_player_hit";
	public string AudioImpactMiss = "KUB_DEMO_fabric_LaserCannon_lvl01_Impact_miss";
	public string AudioImpactSelf = "KUB_DEMO_fabric_LaserCannon_lvl01_Impact_miss";
	public string AudioImpactFusionShield = "FusionShield_HIT";
	#endregion
}
