/*
 * Starts a damage-simulator scene through the CustomMapStarter Awake sequence, loading the same
 * four bundle prefabs as the base class.
 */
using CustomClasses.DamageSimulator;
using UnityEngine;

internal class DamageSimulatorRoot : CustomMapStarter
{
	/// <summary>
	/// Replaces the base context, so only DamageSimulatorContext is added, without ForceCursorLock
	/// or SimulationContext.
	/// </summary>
	public override void CreateContext()
	{
		this.self.AddComponent<DamageSimulatorContext>();
	}

	public override void SpawnPrefabs()
	{
		GameObject gameObject = AssetBundleContainer.GetBundle("DynamicPrefabsMP").Load("DynamicPrefabsMP", typeof(GameObject)) as GameObject;
		this.Spawn(gameObject);
		gameObject = (AssetBundleContainer.GetBundle("AudioPlay").Load("Audio_Fabric_PLAY", typeof(GameObject)) as GameObject);
		this.Spawn(gameObject);
		gameObject = (AssetBundleContainer.GetBundle("DataSource").Load("DataSource", typeof(GameObject)) as GameObject);
		this.Spawn(gameObject);
		gameObject = (AssetBundleContainer.GetBundle("DynamicUI").Load("DynamicUI", typeof(GameObject)) as GameObject);
		this.Spawn(gameObject);
	}
}
