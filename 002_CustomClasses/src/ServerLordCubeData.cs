/*
 * Plain containers for the results of catalog, repair, garage, load-balancing, machine, megabot,
 * robot-shop and tier loads, plus a component that registers loading-screen prefabs with an
 * injected factory. Most fields are public and are filled directly or by a constructor that stores
 * the given references.
 */
using System.Collections.Generic;
using Svelto.IoC;
using UnityEngine;

internal class LoadCubeCatalogResult
{
	public Dictionary<CubeTypeID, Balance> catalog;

	public LoadCubeCatalogResult(Dictionary<CubeTypeID, Balance> cat)
	{
		catalog = cat;
	}
}

internal class LoadDamagedCubesResult
{
	public Dictionary<uint, uint> cubesWeRepair;

	public LoadDamagedCubesResult()
	{
		// Starts with an empty map so callers can add entries without a null check.
		cubesWeRepair = new Dictionary<uint, uint>();
	}
}

internal class LoadGarageDataRequestResponse
{
	public List<GarageSlotDependency> garageSlots;

	public uint currentGarageSlot;
}

internal class LoadLoadBalancingDataResponse
{
	internal Dictionary<uint, List<uint>> lobbyTierMap;

	/// <summary>
	/// float.MinValue stays in place until a value is assigned or copied in.
	/// </summary>
	internal float megabotRobotRankSplit = float.MinValue;

	public LoadLoadBalancingDataResponse()
	{
	}

	/// <summary>
	/// Deep copy: each tier list is rebuilt, so changing the copy's lists leaves the original
	/// untouched.
	/// </summary>
	public LoadLoadBalancingDataResponse(LoadLoadBalancingDataResponse copy)
	{
		lobbyTierMap = new Dictionary<uint, List<uint>>();
		foreach (KeyValuePair<uint, List<uint>> kvpCopy in copy.lobbyTierMap)
		{
			List<uint> uintListCopy = new List<uint>();
			for (int i = 0; i < kvpCopy.Value.Count; i++)
			{
				uintListCopy.Add(kvpCopy.Value[i]);
			}
			lobbyTierMap.Add(kvpCopy.Key, uintListCopy);
		}
		megabotRobotRankSplit = copy.megabotRobotRankSplit;
	}
}
public sealed class LoadingScreenSelector : MonoBehaviour, IInitialize
{
    public GameObject[] loadingScreens;
    [Inject(isStrict: true)]
    internal IGameObjectFactory factory { private get; set; }

    public void OnDependenciesInjected()
    {
        var array = loadingScreens;
        foreach (var l in array)
        {
            // Each prefab is registered under its own object name, with this component's game
            // object passed as the last argument.
            factory.AddPrefab(l, l.name, gameObject);
        }
    }
}
internal class LoadMachineResult
{
	public uint garageSlot;

	public MachineModel model;

	public LoadMachineResult()
	{
	}
}
internal class LoadMegabotDataDependency
{
	public uint megabotTier;

	public uint megaBossCpu;

	public LoadMegabotDataDependency(uint _megabotTier, uint _megaBossCpu)
	{
		megabotTier = _megabotTier;
		megaBossCpu = _megaBossCpu;
	}

	public LoadMegabotDataDependency(LoadMegabotDataDependency original)
	{
		megabotTier = original.megabotTier;
		megaBossCpu = original.megaBossCpu;
	}
}
internal class LoadRobotShopItemDataRequestResponse
{
	public byte[] robotData;
}

internal class LoadRobotShopItemListRequestResponse
{
	public List<RobotShopItem> robotShipItemList;
}

internal class LoadTierDataResponse
{
	public List<float> rating;

	public List<uint> cpu;

	public List<uint> minCPU;

	public List<string> pretty;

	public List<uint> fusionShieldHPS;

	/// <summary>
	/// The lists are stored by reference, not copied, so later changes made by the caller show up
	/// here.
	/// </summary>
	public LoadTierDataResponse(List<float> r, List<uint> c, List<uint> m, List<string> p, List<uint> f)
	{
		rating = r;
		cpu = c;
		minCPU = m;
		pretty = p;
		fusionShieldHPS = f;
	}
}
