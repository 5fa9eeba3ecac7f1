/*
 * Bootstraps a map scene when its component wakes. Awake loads and spawns bundle prefabs under
 * this object, plus a UI camera if needed and the inspector-listed prefabs. It then adds music and
 * world-switch children, caches rigidbodies and builds the context. Last, it swaps every in-scene
 * material's shader for the bundle version. SpawnPrefabs and CreateContext are virtual, so
 * subclasses can change what is spawned and which context components are added; the rest of the
 * sequence stays fixed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomClasses.Maps;
using UnityEngine;

internal class CustomMapStarter : MonoBehaviour
{
	public string musicEventName = "MUS_mars_introloop";

	public float worldSwitchTime = 1.75f;

	public AudioFabricGameEvents teleportOutSound = AudioFabricGameEvents.TransitionTeleFrom;

	/// <summary>
	/// Materials whose shader has already been processed. It is static, so it is shared with
	/// MaterialLoader, and it is cleared at the start of each Awake.
	/// </summary>
	internal static List<Material> FixedMaterials = new List<Material>();

	public GameObject[] prefabsToSpawn;

	[SerializeField]
	internal MapTheaterEnum theater;

	protected GameObject self
	{
		get
		{
			return base.gameObject;
		}
	}

	public virtual void CreateContext()
	{
		this.self.AddComponent<ForceCursorLock>();
		this.self.AddComponent<SimulationContext>();
	}

    public virtual void SpawnPrefabs()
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

	public void Awake()
	{
		CustomMapStarter.FixedMaterials.Clear();
		base.name = "GameContext";
		this.SpawnPrefabs();
		// A UI camera is spawned only when no UICamera exists besides those on objects named
		// LoadingCamera. A scene holding only the loading camera gets one; a scene with any other
		// UICamera gets none.
		if (UnityEngine.Object.FindObjectsOfType<UICamera>().Where((UICamera x) => x.gameObject.name != "LoadingCamera").ToList<UICamera>().Count <= 0)
		{
			GameObject gameObject = AssetBundleContainer.GetBundle("CustomUI").Load("UICamera", typeof(GameObject)) as GameObject;
			this.Spawn(gameObject);
		}
		foreach (GameObject prefab in this.prefabsToSpawn)
		{
			this.Spawn(prefab);
		}
		GameObject gameObject2 = new GameObject("MusicManager");
		MusicManager musicManager = gameObject2.AddComponent<MusicManager>();
		musicManager.MusicEventName = this.musicEventName;
		gameObject2.transform.SetParent(base.transform);
		gameObject2 = new GameObject("WorldSwitcher");
		PlayAudioOnWorldSwitching playAudioOnWorldSwitching = gameObject2.AddComponent<PlayAudioOnWorldSwitching>();
		playAudioOnWorldSwitching.fadeIn = false;
		playAudioOnWorldSwitching.soundEvent = this.teleportOutSound;
		playAudioOnWorldSwitching.priority = 2;
		playAudioOnWorldSwitching.duration = 0f;
		gameObject2.transform.SetParent(base.transform);
		WorldSwitchData worldSwitchData = gameObject2.AddComponent<WorldSwitchData>();
		worldSwitchData.worldSwitchTime = this.worldSwitchTime;
		foreach (Rigidbody body in UnityEngine.Object.FindObjectsOfType<Rigidbody>())
		{
			RigidbodyCache.Cache(body);
		}
		this.CreateContext();
		// Shader fixing comes last so that renderers inside the prefabs spawned above are also
		// found by FindObjectsOfType.
		foreach (Terrain terrain in UnityEngine.Object.FindObjectsOfType<Terrain>())
		{
			if (terrain.materialTemplate != null)
			{
				CustomMapStarter.FixMaterialShader(terrain.materialTemplate, ref CustomMapStarter.FixedMaterials);
			}
		}
		foreach (Renderer renderer in UnityEngine.Object.FindObjectsOfType<Renderer>())
		{
			for (int j = 0; j < renderer.sharedMaterials.Length; j++)
			{
				Material material = renderer.sharedMaterials[j];
				if (material != null)
				{
					CustomMapStarter.FixMaterialShader(material, ref CustomMapStarter.FixedMaterials);
				}
			}
		}
	}

	/// <summary>
	/// Processes each material at most once per list. The material is recorded before the shader
	/// lookup, so one whose shader is not found is warned about once and not retried. The
	/// replacement is the shader AssetBundleContainer returns for the same shader name.
	/// </summary>
	internal static void FixMaterialShader(Material material, ref List<Material> fixedMaterials)
	{
		if (!fixedMaterials.Contains(material))
		{
			fixedMaterials.Add(material);
			Utility.Console.Log("Fixed material " + material.name);
			Shader shader = AssetBundleContainer.GetShader(material.shader.name);
			if (shader != null)
			{
				material.shader = shader;
			}
			else
			{
				Utility.Console.LogWarning("Could not find shader " + material.shader.name);
			}
		}
	}

	protected GameObject Spawn(GameObject prefab)
	{
		// Instantiates at the world origin and parents under this object. The instance keeps its
		// world position because SetParent keeps world position by default.
		GameObject gameObject = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
		gameObject.transform.SetParent(this.self.transform);
		return gameObject;
	}
}
