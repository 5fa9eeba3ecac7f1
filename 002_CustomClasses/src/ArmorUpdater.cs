/*
 * Replaces armor block meshes and normal maps with a set loaded from the ArmorV2 bundle. The
 * constructor loads that set and puts its normal map on the shared machine materials. For each
 * block type, Update makes one scene-persistent copy of the prefab and caches it by item code. It
 * sets the normal map once per material and swaps meshes when the id is in one of four lists.
 * NeedsUpdate reports whether an id is in any list.
 */
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable CS0649

internal class ArmorUpdater
{
	/// <summary>
	/// Static, so copies are reused across ArmorUpdater instances; keyed by item code, so ids
	/// sharing an item code get the first copy.
	/// </summary>
	public static Dictionary<string, GameObject> prefabCache = new Dictionary<string, GameObject>();

	internal static bool FirstTimeDone = false;

	/// <summary>
	/// Ids whose meshes become the cube mesh; Update checks this list, then prisms, tetras and
	/// inners, and the first match wins.
	/// </summary>
	private List<uint> cubesToUpdate = new List<uint>
	{
		3795589065u,
		3523011797u,
		1428281037u,
		148547544u,
		3902577141u,
		3217516252u,
		1602312433u,
		3130466754u,
		936473914u,
		227205318u,
		81509462u,
		2295832800u,
		1654632428u,
		1727367589u,
		3504767074u,
		3111721879u
	};

	private List<uint> prismsToUpdate = new List<uint>
	{
		3133051372u,
		3521365071u,
		228806888u,
		147162946u,
		2954764240u,
		3218622022u,
		117694164u,
		3129475416u,
		3159626035u,
		227917916u,
		1309620559u,
		2231909735u,
		2686466102u,
		2662788350u,
		46150324u,
		3197803309u
	};

	private List<uint> tetrasToUpdate = new List<uint>
	{
		3288882012u,
		2941587199u,
		1930795608u,
		1987268082u,
		3467171168u,
		3245247734u,
		2041910372u,
		3292449768u,
		3265763652u,
		1931676396u,
		1857534838u,
		1754827363u,
		2157492751u,
		3188616903u,
		578334861u,
		3224129949u
	};

	private List<uint> innersToUpdate = new List<uint>
	{
		1661086464u,
		140476067u,
		3558861316u,
		3514383790u,
		1772266812u,
		1717894314u,
		3737084984u,
		1664400308u,
		2704279673u,
		3559488176u,
		2292045362u,
		3920646105u,
		4181414569u,
		1478755203u,
		3293765065u,
		1730552257u
	};

	private ArmorV2 _armorData;

	/// <summary>
	/// Materials that already have the normal map, so a material shared by many renderers is set
	/// only once per instance.
	/// </summary>
	public List<Material> parsedMaterials = new List<Material>();

	public ArmorUpdater()
	{
		_armorData = AssetBundleContainer.GetBundle("ArmorV2").Load("ArmorV2_Registry", typeof(ArmorV2)) as ArmorV2;
		if (_armorData == null)
		{
			Debug.Log("ArmorUpdater data is null");
		}
		else
		{
			MachineMesh.SHARED_MATERIAL.SetTexture("_BumpMap", _armorData.normalTexture);
			MachineMesh.SHARED_MATERIAL_EDITOR.SetTexture("_BumpMap", _armorData.normalTexture);
		}
	}

	internal GameObject PrefabInstantiateOrGetFromCache(CubeTypeData data, uint id)
	{
		GameObject value;
		if (prefabCache.TryGetValue(data.itemCode, out value))
		{
			data.prefab = value;
			return value;
		}
		GameObject prefab = data.prefab;
		GameObject gameObject = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
		// Keeps the copy across scene loads, as the static cache that holds it does.
		Object.DontDestroyOnLoad(gameObject);
		prefabCache.Add(data.itemCode, gameObject);
		data.prefab = gameObject;
		return gameObject;
	}

	internal void Update(CubeTypeData data, uint id)
	{
		// After this check the call below always instantiates, so meshes are swapped only once per
		// item code.
		if (prefabCache.TryGetValue(data.itemCode, out var value))
		{
			data.prefab = value;
			return;
		}
		GameObject gameObject = PrefabInstantiateOrGetFromCache(data, id);
		MeshRenderer[] componentsInChildren = gameObject.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer meshRenderer in componentsInChildren)
		{
			if (!parsedMaterials.Contains(meshRenderer.sharedMaterial))
			{
				parsedMaterials.Add(meshRenderer.sharedMaterial);
				meshRenderer.sharedMaterial.SetTexture("_BumpMap", _armorData.normalTexture);
			}
			MeshFilter component = meshRenderer.GetComponent<MeshFilter>();
			if (cubesToUpdate.Contains(id))
			{
				component.mesh = _armorData.cubeMesh;
			}
			else if (prismsToUpdate.Contains(id))
			{
				component.mesh = _armorData.prismMesh;
			}
			else if (tetrasToUpdate.Contains(id))
			{
				component.mesh = _armorData.tetraMesh;
			}
			else if (innersToUpdate.Contains(id))
			{
				component.mesh = _armorData.innerMesh;
			}
		}
		// The cached copy is a live scene object, so it is deactivated to stay hidden while
		// serving as the prefab.
		gameObject.SetActive(false);
		data.prefab = gameObject;
	}

	internal bool NeedsUpdate(uint cube)
	{
		if (!cubesToUpdate.Contains(cube) && !prismsToUpdate.Contains(cube) && !tetrasToUpdate.Contains(cube))
		{
			return innersToUpdate.Contains(cube);
		}
		return true;
	}
}
