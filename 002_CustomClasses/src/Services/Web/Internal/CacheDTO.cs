/*
 * Holds process-wide static caches shared by the web service requests, so a request can reuse or
 * update data that an earlier response stored. Most collections start null and become usable only
 * after a request fills them; the DateTime fields pair with cached values as expiry times.
 * Requests shown here replace techPoints wholesale, append to unlockedCubes, overwrite
 * currentGarageSlot and wallet, and rename entries in garageSlots.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Services.Web.Internal
{
	static class CacheDTO
	{
		#region Cached data
		internal static LoadGarageDataRequestResponse garageDataResponse;
		internal static DateTime garageDataResponseExpiry;

		internal static DateTime overclockerLevelDataExpire;

		internal static DateTime overclockerAdvancementDataExpire;

		internal static AltMachineSelectionData        altMachineData;
		internal static DateTime                       altMachineCacheExpire;

		internal static uint playerLevelProgress;
		internal static DateTime playerLevelProgressExpire;

		/// <summary>
		/// Written by SetSelectedRobotRequest as a one-element array holding the selected slot;
		/// null means no selection is cached, which forces the server call.
		/// </summary>
		internal static uint[] currentGarageSlot = null;
		internal static Dictionary<uint, GarageSlotData> garageSlots = new Dictionary<uint, GarageSlotData>();

		internal static List<RobotShopItem> robotShopItemList = new List<RobotShopItem>();
		internal static Dictionary<uint, byte[]> robotShopItems = new Dictionary<uint, byte[]>();

		internal static byte[] hintProgresses = null;

		/// <summary>
		/// Read as [soft currency, hard currency]; SendExchangeTierTechPointsRequest reads index 0
		/// and replaces the whole array, so it must be loaded first.
		/// </summary>
		internal static uint[] wallet = null;

		internal static Dictionary<CubeTypeID, Balance> catalog = null;

		internal static Dictionary<CubeTypeID, CubeListData> cubeList = null;
		internal static Dictionary<CubeTypeID, TechTreeNode> techTree = null;
		internal static Dictionary<uint, SpecialItemListData> specialItemList = null;
		internal static uint? garageSlotLeftToBuyRP = null;
		internal static uint? garageSlotCostRP = null;
		internal static uint? garageSlotCostGC = null;
		internal static float? depotSellScale = null;
		internal static Dictionary<uint, uint> inventory = null;

		internal static List<uint> unlockedCubes = null;
		internal static Dictionary<uint, uint> techPoints = null;
		/// <summary>
		/// Starts at uint.MaxValue rather than zero until a value is stored.
		/// </summary>
		internal static uint techPointsUpgradeGCCost = uint.MaxValue;

		internal static List<LevelUpData> playerLevelData = null;

		internal static GalaxyCashEntryPointTable galaxyTable = null;

		internal static List<float>          tierDataRating = null;
		internal static List<uint>           tierDataCPU = null;
		internal static List<uint>           tierDataMinCPU = null;
		internal static List<string>         tierDataPretty = null;
		internal static List<uint>           tierDataFusionShieldHPS = null;

		internal static PremiumData          premiumData = null;

		internal static LoadLoadBalancingDataResponse loadBalancingData = null;
		internal static ChatSettingsResult chatSettings;
		internal static Dictionary<uint, uint>               cubesWeRepair = null;
		internal static Dictionary<string, Hashtable>        incomeScales = null;

		internal static LoadMegabotDataDependency megabotData = null;

		internal static Dictionary<uint, OverclockerLevelData> overclockerLevelData = null;
		internal static OverclockerAdvancementData overclockerAdvancementData = null;

		/// <summary>
		/// Allocated with 10 slots from the start, unlike the null-initialised caches.
		/// </summary>
		internal static SingleplayerData[] singleplayerData = new SingleplayerData[10];
		internal static bool hasPlayerLevelProgress = false;
		#endregion
	}
}
