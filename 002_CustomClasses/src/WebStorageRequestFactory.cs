/*
 * Registers, in its constructor, which concrete request class the ServiceRequestFactory base pairs
 * with each request interface. The pairings cover catalog and tech tree loads, garage and robot
 * management, shop and premium purchases, wallet, hints, options, chat, leaderboards, boss
 * battles, serial and promo codes, and single-player data. Nothing else is declared, so these
 * registrations are the whole of its behaviour.
 */
using CustomClasses;
using CustomClasses.Mothership.CubeDescriptions;
using CustomClasses.Mothership.CubeTags;
using CustomClasses.Seasonal;
using Services.Local;
using Services.Web;
using Svelto.ServiceLayer;

internal class WebStorageRequestFactory : ServiceRequestFactory
{
    /// <summary>
    /// Each AddRelation call pairs the interface in its first type argument with the class in its
    /// second. The three-argument form also names a third type alongside the pair: a primitive, an
    /// array, a collection or a dedicated dependency type.
    /// </summary>
    public WebStorageRequestFactory()
    {
        AddRelation<ILoadTechTreeLayoutRequest, LoadTechTreeLayoutRequest>();

        AddRelation<ILoadCubeListRequest, LoadCubeListRequest>();

        // Interface and class names differ here: the entry-point interface is served by the
        // price-points class.
        AddRelation<ILoadGalaxyCashEntryPointRequest, LoadGalaxyCashPricePointsRequest>();
        AddRelation<ILoadPlayerLevelDataRequest, LoadPlayerLevelDataRequest>();

        AddRelation<ILoadCubeCatalogRequest, LoadCubeCatalogRequest>();
        AddRelation<ILoadIncomeScalesPremiumFactorRequest, LoadIncomeScalesPremiumFactorRequest>();
        AddRelation<ILoadIncomeScalesSellDataRequest, LoadIncomeScalesSellDataRequest>();
        AddRelation<ILoadSpecialItemListRequest, LoadSpecialItemListRequest>();
        AddRelation<ILoadTierDataRequest, LoadTierDataRequest>();

        // From here, most garage and robot requests take either a uint or a dedicated type such as
        // SetRobotNameDependency, SaveMachineDependency or GarageSlotParam as their third type.
        AddRelation<ISetSelectedRobotRequest, SetSelectedRobotRequest, uint>();
        AddRelation<ISetRobotNameRequest, SetRobotNameRequest, SetRobotNameDependency>();
        AddRelation<ISaveMachineRequest, SaveMachineRequest, SaveMachineDependency>();
        AddRelation<ILoadMachineRequest, LoadMachineRequest, GarageSlotParam>();
        AddRelation<IClearMachineRequest, ClearMachineRequest, uint>();
        AddRelation<ILoadCurrentMachineRequest, LoadCurrentMachineRequest>();
        AddRelation<IValidateCurrentMachineRequest, ValidateCurrentMachineRequest>();
        AddRelation<ILoadGarageDataRequest, LoadGarageDataRequest>();
        // ISetRobotInGameRequest is paired with the SinglePlayer_ prefixed class, so this factory
        // gives that class for the interface; its third type is a float.
        AddRelation<ISetRobotInGameRequest, SinglePlayer_SetRobotInGameRequest, float>();

        AddRelation<ILoadRobotShopItemListRequest, LoadRobotShopItemListRequest>();
        AddRelation<ILoadRobotShopItemDataRequest, LoadRobotShopItemDataRequest, uint>();
        AddRelation<IBuyRobotRequest, BuyRobotRequest, uint>();

        AddRelation<ILoadMegabotDataRequest, LoadMegabotDataRequest>();

        AddRelation<ILoadAssetBundleRequest, LoadAssetBundleRequest, LoadAssetBundleDependency>();
        // A task, IDecompressFileTask, is registered alongside the requests with a string array as
        // its third type.
        AddRelation<IDecompressFileTask, DecompressFileTask, string[]>();

        AddRelation<ILoadWalletRequest, LoadWalletRequest, bool>();

        // The user cube inventory interface maps to the more generally named LoadInventoryRequest.
        AddRelation<ILoadUserCubeInventoryRequest, LoadInventoryRequest>();

        AddRelation<ILoadHintProgressRequest, LoadHintProgressRequest>();
        AddRelation<ISaveHintProgressRequest, SaveHintProgressRequest, byte[]>();

        AddRelation<ILoadPlayerLevelRequest, LoadPlayerLevelRequest>();

        AddRelation<ILoadCPUBonusRequest, LoadCPUBonusRequest>();

        AddRelation<ILoadLoadBalancingDataRequest, LoadLoadBalancingDataRequest>();

        // Dictionary is written with its full namespace because System.Collections.Generic is not
        // imported in this file. The same holds for BuyCubeRequest and GetBossBattleTierRequest
        // below.
        AddRelation<ISendExchangeTierTechPointsRequest, SendExchangeTierTechPointsRequest, System.Collections.Generic.Dictionary<uint, uint>>();

        AddRelation<ILoadUnlockedCubesRequest, LoadUnlockedCubesRequest>();
        AddRelation<IUnlockCubeRequest, UnlockCubeRequest, uint[]>();

        AddRelation<ISaveUserOptionsRequest, SaveUserOptionsRequest, UserOptionsData>();
        AddRelation<ILoadUserOptionsRequest, LoadUserOptionsRequest>();

        AddRelation<ICheckDailyPlayBonus, CheckDailyPlayBonus>();

        AddRelation<ILoadTechPointsRequest, LoadTechPointsRequest>();

        AddRelation<IBuyCubeRequest, BuyCubeRequest, System.Collections.Generic.Dictionary<uint, uint>>();

        AddRelation<ISaveDamagedCubesRequest, SaveDamagedCubesRequest, SaveDamagedCubesDependency>();
        AddRelation<ILoadDamagedCubesRequest, LoadDamagedCubesRequest>();
        AddRelation<IRepairDamagedCubesRequest, RepairDamagedCubesRequest>();

        // Both types are qualified with Services.Web, which pins this pairing to that namespace's
        // types even though Services.Local is also imported.
        AddRelation<Services.Web.ILoadGarageSlotCostRequest, Services.Web.LoadGarageSlotCostRequest>();
        AddRelation<IBuyGarageSlotRequest, BuyGarageSlotRequest>();

        AddRelation<IRecordEnterGameRequest, RecordEnterGameRequest, RecordEnterGameRequestDependency>();

        // The plain and Steam galaxy-cash purchases use two separate interfaces, and both take
        // GalaxyCashShopItem as their third type.
        AddRelation<IBuyGalaxyCashRequest, BuyGalaxyCashRequest, GalaxyCashShopItem>();
        AddRelation<IFinaliseSteamTranscationRequest, FinaliseSteamTranscationRequest>();

        AddRelation<ILoadTotalRPEarnedRequest, LoadTotalRPEarnedRequest>();

        AddRelation<IReportWinRequest, ReportWinRequest>();
        AddRelation<IReportLoseRequest, ReportLoseRequest, ReportLoseDependency>();
        // Server time is requested through IRetrieveServerTimeRequest but served by
        // GetServerTimeRequest. The online-counts interface likewise maps to the singular
        // GetOnlinePlayerCountRequest.
        AddRelation<IRetrieveServerTimeRequest, GetServerTimeRequest>();
        AddRelation<IGetLobbyPlayerCountsRequest, GetLobbyPlayerCountsRequest>();
        AddRelation<IGetOnlinePlayerCountsRequest, GetOnlinePlayerCountRequest>();

        AddRelation<IBuyPremiumPackRequest, BuyPremiumPackRequest, uint>();
        AddRelation<ILoadPremiumDataRequest, LoadPremiumDataRequest>();
        AddRelation<ILoadPremiumPackDataRequest, LoadPremiumPackDataRequest>();

        AddRelation<ILoadChatSettingsRequest, LoadChatSettingsRequest>();
        AddRelation<ILoadChatIgnoresRequest, LoadChatIgnoresRequest>();
        // Saving chat settings resolves to the Local-suffixed class, while loading settings and
        // ignores use the plain classes above.
        AddRelation<ISaveChatSettingsRequest, SaveChatSettingsLocalRequest, SaveChatSettingsDependency>();

        AddRelation<IResetDemoAccount, ResetDemoAccount>();
        AddRelation<ILoadLastGameBonusRequest, LoadLastGameBonusRequest>();

        AddRelation<ISellRobotRequest, SellRobotRequest, uint>();

        AddRelation<ILeaderboardRangeNamesRequest, LeaderboardRangeNamesRequest>();
        AddRelation<IAddBattleScoreRequest, AddBattleScoreRequest>();
        // The player-index lookup carries a uint, and the friend-scores lookup carries its own
        // dependency type.
        AddRelation<ILeaderboardPlayerIndexRequest, LeaderboardPlayerIndexRequest, uint>();
        AddRelation<ILeaderboardGetFriendScoresRequest, LeaderboardGetFriendScoresRequest, LeaderboardGetFriendScoresDependency>();

        AddRelation<INotifyCurrentHealth, NotifyCurrentHealth, float>();

        AddRelation<IGetLastBossBattleTimeRequest, GetLastBossBattleTimeRequest>();
        AddRelation<IGetBossBattleTierRequest, GetBossBattleTierRequest, System.Collections.Generic.List<string>>();

        // Serial keys and promo codes each take a string as their third type.
        AddRelation<IApplySerialKeyRequest, ApplySerialKeyRequest, string>();
        AddRelation<IApplyPromoCodeRequest, ApplyPromoCodeRequest, string>();
        AddRelation<IBuyGalaxyCashRequestWithSteam, BuyGalaxyCashRequestSteam, GalaxyCashShopItem>();

        AddRelation<ILoadPlayerStatsRequest, LoadPlayerStatsRequest>();

        AddRelation<ILoadARBlinkAvailabilityRequest, LoadARBlinkAvailabilityRequest>();

        AddRelation<ILoadRobotDragDataRequest, LoadRobotDragDataRequest>();

        AddRelation<ILoadNetworkSettingsRequest, LoadNetworkSettingsRequest>();
        AddRelation<ILoadHolidayRequest, LoadHolidayRequest>();

        AddRelation<ILoadAddressedStringsRequest, LoadAddressedStringsRequest>();

        // Overclocker data has three entries: advancement data, a download of level data, and a
        // load of level data from a cache.
        AddRelation<ILoadOverclockerAdvancementData, LoadOverclockerAdvancementData>();
        AddRelation<IDownloadOverclockerLevelDataRequest, DownloadOverclockerLevelDataRequest>();
        AddRelation<ILoadOverclockerLevelDataFromCacheRequest, LoadOverclockerLevelDataFromCacheRequest>();

        AddRelation<IGetGameStartAudioRequest, GetGameStartAudioRequest>();
        AddRelation<ILoadSingleplayerDataRequest, LoadSingleplayerDataRequest, int>();
        AddRelation<ILoadLocalConfigRequest, LoadLocalConfigRequest>();
        AddRelation<ILoadCubeDescriptionDataRequest, LoadCubeDescriptionDataRequest>();
        AddRelation<ILoadCubeTagDataRequest, LoadCubeTagDataRequest>();
        AddRelation<ILoadAltMachineSelectionRequest, LoadAltMachineSelectionRequest>();
        // Confirming the alt machine selection carries an int array, while most robot requests
        // above carry a uint.
        AddRelation<IConfirmAltMachineSelection, ConfirmAltMachineSelection, int[]>();
    }
}
