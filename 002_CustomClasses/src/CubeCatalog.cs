using System;
using System.Collections.Generic;
using Svelto.IoC;
using Svelto.ServiceLayer;
using UnityEngine;

/// <summary>
/// Every cube type of the game by id, filled once from the cube list; code that needs it at
/// start-up waits through RunWhenCubeCatalogReady.
/// </summary>
public sealed class CubeCatalog : ICubeCatalog, IInitialize
{
	const string CLONE_SUFFIX = "(Clone)";
	const string CUBE_PREFAB_BUNDLE = "CubeTypeList";

	[Inject(true)]
	internal IServiceRequestFactory serviceFactory { private get; set; }

	readonly Dictionary<CubeTypeID, CubeTypeData> _cubeTypes = new Dictionary<CubeTypeID, CubeTypeData>();
	readonly List<Action> _onReady = new List<Action>();
	bool _isReady;
	Dictionary<CubeTypeID, CubeListData> _cubeList = new Dictionary<CubeTypeID, CubeListData>();

	public List<CubeTypeID> cubeKeys { get; private set; }

	public CubeCatalog()
	{
		cubeKeys = new List<CubeTypeID>();
	}

	public void InitCubeCatalog(Dictionary<uint, CubeTypeData> cubeTypes)
	{
		_cubeTypes.Clear();
		cubeKeys.Clear();
		foreach (KeyValuePair<uint, CubeTypeData> pair in cubeTypes)
		{
			_cubeTypes[new CubeTypeID(pair.Key)] = pair.Value;
			cubeKeys.Add(new CubeTypeID(pair.Key));
		}

		_isReady = true;
		for (int i = 0; i < _onReady.Count; i++)
			_onReady[i]();
		_onReady.Clear();
	}

	/// <summary>
	/// The server's cube list names the types; one that no cube payload gave (InitCubeCatalog) gets
	/// its prefab, named by its item code, from the cube bundle. Asked as soon as the catalog is
	/// built, so the cube list that the loading cached fills it before the scene's start.
	/// </summary>
	public void OnDependenciesInjected()
	{
		ILoadCubeListRequest request = serviceFactory.Create<ILoadCubeListRequest>();
		request.SetAnswer(new ServiceAnswer<Dictionary<CubeTypeID, CubeListData>>(cubeList =>
		{
			_cubeList = cubeList;
			var cubeTypes = new Dictionary<uint, CubeTypeData>();
			AssetBundle bundle = AssetBundleContainer.GetBundle(CUBE_PREFAB_BUNDLE);
			foreach (CubeTypeID id in cubeList.Keys)
			{
				CubeTypeData data = CubeTypeDataOf(id);
				if (data == null)
				{
					string itemCode = id.ID.ToString("X");
					data = new CubeTypeData { name = itemCode, itemCode = itemCode, itemCodeValue = id.ID, prefab = bundle.Load(itemCode, typeof(GameObject)) as GameObject };
					data.cubeData.cubeType = id;
				}
				cubeTypes[id.ID] = data;
			}
			InitCubeCatalog(cubeTypes);
		}, ErrorWindow.ShowStandardErrorWindow));
		request.Execute();
	}

	/// <summary>
	/// Null for a type the catalog does not hold.
	/// </summary>
	public CubeTypeData CubeTypeDataOf(CubeTypeID index)
	{
		CubeTypeData data;
		_cubeTypes.TryGetValue(index, out data);
		return data;
	}

	public CubeTypeID GetCubeType(string cubeName)
	{
		foreach (KeyValuePair<CubeTypeID, CubeTypeData> pair in _cubeTypes)
		{
			if (pair.Value.name == cubeName)
				return pair.Key;
		}
		return new CubeTypeID(0);
	}

	/// <summary>
	/// The type whose prefab the object was made from, matched by name.
	/// </summary>
	public CubeTypeID GetCubeType(GameObject cubeObject)
	{
		string objectName = cubeObject.name;
		if (objectName.EndsWith(CLONE_SUFFIX))
			objectName = objectName.Substring(0, objectName.Length - CLONE_SUFFIX.Length).Trim();

		foreach (KeyValuePair<CubeTypeID, CubeTypeData> pair in _cubeTypes)
		{
			if (pair.Value.prefab != null && pair.Value.prefab.name == objectName)
				return pair.Key;
		}
		return new CubeTypeID(0);
	}

	public bool IsCubeValid(CubeTypeID type)
	{
		return type.ID != 0 && _cubeTypes.ContainsKey(type);
	}

	/// <summary>
	/// As the server's cube list says; false for a type it doesn't hold.
	/// </summary>
	public bool IsCubeAlwaysUnlocked(CubeTypeID type)
	{
		CubeListData data;
		return _cubeList.TryGetValue(type, out data) && data.alwaysUnlocked;
	}

	/// <summary>
	/// The cube that the server's cube list says unlocks this one; id 0 for none.
	/// </summary>
	public CubeTypeID GetUnlockingCube(CubeTypeID type)
	{
		CubeListData data;
		return new CubeTypeID(_cubeList.TryGetValue(type, out data) ? data.unlockingCube : 0);
	}

	public void RunWhenCubeCatalogReady(Action onReady)
	{
		if (_isReady)
			onReady();
		else
			_onReady.Add(onReady);
	}
}
