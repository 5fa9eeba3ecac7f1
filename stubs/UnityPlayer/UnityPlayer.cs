// Stands in for the engine's player: the build output is the game's data folder; it loads a scene's root object and runs the frame loop.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

static class UnityPlayer
{
	// The scene files are not here: a scene is its root object and the objects that nothing in code adds (the scene holds them); what they reference is a blank placeholder.
	// A name after "-" lies hidden in the scene until the code shows it; one before "#MainCamera" is on the main camera; one after "/" lies beside the root
	// and wakes before it.
	static readonly Dictionary<string, string[]> scenes = new Dictionary<string, string[]>
	{
		{ "login", new[] { "Login.Login", "CheckGameVersion", "EasyAntiCheatClient", "/Rewired.InputManager" } },
		{ "mothership", new[] { "EditorContext", "PauseMenuWidget", "Mothership.TechTree", "CubeSelector", "CubeDepot", "RobotShopView", "Mothership.GarageView", "HUDChatWidget", "Social",
			"TechTree/Mothership.TechTreeLayout", "-TechTree/TechTreeLayout/Mothership.TechTreeCubeButton", "-TechTree/UnlockTechTreeNodeDialog", "TechTree/UITechTreeHintPopup", "RobotShopView/RobotShopItemView", "BuyPremiumView", "BuyPremiumView/UIButtonBroadcasterUInt",
			"CubeDepot/CubeDepotLayout", "CubeDepot/CubeDepotLayout/UIPanel", "-CubeDepot/CubeDepotLayout/DepotCubeButton", "CubeDepot/CustomClasses.UI.DepotCartListener", "CubeDepot/CustomClasses.UI.DepotCartView",
			"Social/FriendLayout", "Social/PlatoonLayout", "PlatoonInvitePopup", "-Mothership.LevelRewardsWidget", "-HeroBonusesRewardsWidget", "Mothership.BattleCountdownScreen", "GalaxyCashATMView", "EnterCodeScreen", "RankedBattleTimerView", "Mothership.EnterPlanetDialogue",
			"LoadingScreenSelector", "EnterPlanetSandboxButton", "Mothership.GridSizeData", "HintSystemData", "WalletWidget", "Mothership.MothershipPropActivator",
			"EnterPlanetDialogue/Mothership.BattleOnlineButton",
			"CubeSelector/CubeSelectorLayout", "CubeSelector/CubeSelectorLayout/UIPanel", "Mothership.CubeLauncher#MainCamera", "InitialSelectedCube", "Mothership.HUDCPUPowerGauge",
			"Mothership.MirrorModeToggler", "MirrorModeToggler/Mothership.MirrorLineDisplay", "HUDCursorModeHider", "HUDCursorModeHider/Mothership.MothershipEventStreamDisplay",
			"PlatoonReadyForBattleView", "PlatoonBlocker", "Social/PlatoonListPremiumToggle",
			"EnterPlanetDialogue/Mothership.MatchModeButton", "EnterPlanetDialogue/Mothership.ClassicModeButton", "EnterPlanetDialogue/Mothership.PlatoonChallengeButton",
			"EnterPlanetDialogue/Mothership.MegabossBattleButton", "EnterPlanetDialogue/EnterPlanetSinglePlayerButton", "RangeUpWidget",
			"HUDPlayerLevelUpdater", "HUDPlayerLevelProgress", "LevelUpWidget", "Mothership.HUDRobotRankingUpdater", "Mothership.HUDRobotTierGauge", "PremiumAccountIndicator", "HintSystemWidget",
			"Mothership.LeaderboardView", "Mothership.FriendsLeaderboardView", "-TechTree/TechPointsTradeView", "-TechTree/InsufficientFundsDialog",
			"MothershipHealthBarView", "RepairTimerDisplay", "CursorModeObjectToggler", "DisableOnGUIOpen", "RobotShopView/CustomClasses.UI.LockGarageCameraOnEnable",
			"GarageView/SellRobotListener", "GarageView/SellRobotDialog" } },
		{ "battle", new[] { "SimulationContext", "PauseMenuWidget", "RobotDragData", "HUDChatWidget", "Client.DeadCubeEffectData", "MachineTeleportData", "Simulation.CameraShake#MainCamera",
			"SpawnPoints", "Simulation.AISpawner", "Simulation.PathController", "PathController/Simulation.PathNode", "HintSystemData",
			"LoadingScreenSelector",
			}.Concat(BattleViews()).ToArray() },
		{ "multiplayer", new[] { "SimulationContext", "PauseMenuWidget", "RobotDragData", "HUDChatWidget", "Client.DeadCubeEffectData", "MachineTeleportData", "Simulation.CameraShake#MainCamera",
			"SpawnPoints", "HintSystemData", "/LobbyPlayerListViewSimulation",
			"LoadingScreenSelector",
			}.Concat(BattleViews()).ToArray() },
		{ "custommap", new[] { "CustomMapStarter", "PauseMenuWidget", "RobotDragData", "HUDChatWidget", "Client.DeadCubeEffectData", "MachineTeleportData", "Simulation.CameraShake#MainCamera",
			"SpawnPoints", "Simulation.AISpawner", "Simulation.PathController", "PathController/Simulation.PathNode", "HintSystemData",
			}.Concat(BattleViews()).ToArray() },
		{ "damagesimulator", new[] { "DamageSimulatorRoot", "PauseMenuWidget", "RobotDragData", "HUDChatWidget", "Client.DeadCubeEffectData", "MachineTeleportData", "Simulation.CameraShake#MainCamera",
			"SpawnPoints", "HintSystemData",
			}.Concat(BattleViews()).ToArray() },
	};

	// Where a scene object stands, facing +z: the editor's avatar (its camera) before the robot's bay, aimed at the front of the garage robot's
	// lowest cubes (a cell is 0.2 wide; the stock robot fills x 15 to 17 at z 16); the garage's bay template, where the bay row starts, just left of
	// the screen's centre (no UI root scales it: the bays stand 144 apart, so the first alone is on screen, where a bay's icon is shown).
	static readonly Dictionary<string, Vector3> places = new Dictionary<string, Vector3> { { "CubeLauncher", new Vector3(3.1f, 0.1f, 1f) },
		{ "Bay", new Vector3(-1f, 0f, 0f) } };

	// A battle scene's pause menus (PauseMenuWidget): the buttons its controllers handle, each sending its type to the widget; alive (practice,
	// respawn modes), dead (spectator) and classic.
	static readonly string[] battlePauseMenus = new[] { "PauseMenuWidget PauseMenuWidget.singlePlayerPauseMenuObject PauseMenuWidget/PauseMenu",
		"PauseMenuWidget PauseMenuWidget.spectatorPauseMenuObject PauseMenuWidget/SpectatorPauseMenu", "PauseMenuWidget PauseMenuWidget.classicPauseMenuObject PauseMenuWidget/ClassicPauseMenu",
		"PauseMenu/Continue Mothership.UIGenericButtonBroadcaster.buttonType Cancel", "PauseMenu/Continue Mothership.UIGenericButtonBroadcaster.listener PauseMenuWidget",
		"PauseMenu/SelfDestruct Mothership.UIGenericButtonBroadcaster.buttonType Teleport", "PauseMenu/SelfDestruct Mothership.UIGenericButtonBroadcaster.listener PauseMenuWidget",
		"PauseMenu/Quit Mothership.UIGenericButtonBroadcaster.buttonType Confirm", "PauseMenu/Quit Mothership.UIGenericButtonBroadcaster.listener PauseMenuWidget",
		"SpectatorPauseMenu/Continue Mothership.UIGenericButtonBroadcaster.buttonType Cancel", "SpectatorPauseMenu/Continue Mothership.UIGenericButtonBroadcaster.listener PauseMenuWidget",
		"SpectatorPauseMenu/Quit Mothership.UIGenericButtonBroadcaster.buttonType Confirm", "SpectatorPauseMenu/Quit Mothership.UIGenericButtonBroadcaster.listener PauseMenuWidget",
		"ClassicPauseMenu/Continue Mothership.UIGenericButtonBroadcaster.buttonType Cancel", "ClassicPauseMenu/Continue Mothership.UIGenericButtonBroadcaster.listener PauseMenuWidget",
		"ClassicPauseMenu/Quit Mothership.UIGenericButtonBroadcaster.buttonType Confirm", "ClassicPauseMenu/Quit Mothership.UIGenericButtonBroadcaster.listener PauseMenuWidget" };

	// The scene's settings of its objects' fields: object, component.field, value. An object that nothing in code adds is made below the root, or below
	// the object its path (a/b) names. The value of an NGUI event list is the method it calls: the root's, or Object.Method of that object's script
	// (Object.SetActive shows the object); of a reference, the scene object of that name; of a string, the text; of an enum, a value's name; else a value (a number, True).
	static readonly Dictionary<string, string[]> wiring = new Dictionary<string, string[]>
	{
		{ "login", new[] { "LoginButton UIButton.onClick OnClickLoginButton", "ForgotPassword UIButton.onClick OnClickRecoverPassword",
			"username UIInput.onSubmit OnSubmitUsername", "password UIInput.onSubmit OnSubmitPassword" } },
		{ "mothership", new[] { "SocialButton UIButton.onClick Social.Show", "platoonButton UIButton.onClick PlatoonLayout.SetActive",
			"CubeDepotLayout CubeDepotLayout.cubeWidget DepotCubeButton", "CubeDepotLayout CubeDepotLayout.panel CubeDepotLayout/UIPanel", "CubeDepotLayout CubeDepotLayout.toggleButtonGroup CubeDepotLayout/Categories",
			"CubeDepotLayout/Categories/NoCategory UICubeCategoryButton.cubeCategory None", "CubeDepotLayout/Categories/NoCategory UIToggleButtonBroadcaster.toggleObject CubeDepotLayout/Categories/NoCategory/Toggled",
			"DepotCubeButton DepotCubeButton.nameLabel DepotCubeButton/Name", "DepotCubeButton DepotCubeButton.numberOwnesLabel DepotCubeButton/Owned",
			"DepotCubeButton DepotCubeButton.softCurrencyLabel DepotCubeButton/RobotPoints", "DepotCubeButton DepotCubeButton.hardCurrencyLabel DepotCubeButton/GalaxyCash",
			"DepotCubeButton DepotCubeButton.rpButton DepotCubeButton/BuyWithRP", "DepotCubeButton DepotCubeButton.gcButton DepotCubeButton/BuyWithGC", "DepotCubeButton DepotCubeButton.sellButton DepotCubeButton/Sell",
			"DepotCubeButton/BuyWithRP CustomClasses.UI.DepotCartButton.currencyType SC", "DepotCubeButton/BuyWithGC CustomClasses.UI.DepotCartButton.currencyType HC", "DepotCubeButton/Sell CustomClasses.UI.DepotCartButton.currencyType SellSC",
			"TechTreeLayout Mothership.TechTreeLayout.cubeWidget TechTreeCubeButton", "TechTreeCubeButton UnlockTTNodeListener.layoutPanelListener TechTreeLayout",
			"TechTreeCubeButton Mothership.TechTreeCubeButton.unlockableState TechTreeLayout/UnlockableTemplate", "TechTreeCubeButton Mothership.TechTreeCubeButton.lockedState TechTreeLayout/LockedTemplate",
			"TechTreeCubeButton Mothership.TechTreeCubeButton.nonPremiumState TechTreeLayout/LockedTemplate", "TechTreeCubeButton Mothership.TechTreeCubeButton.playerLevelLockedState TechTreeLayout/LockedTemplate",
			"TechTreeCubeButton Mothership.TechTreeCubeButton.purchasedState TechTreeLayout/PurchasedTemplate", "UnlockableTemplate Mothership.UIGenericButtonBroadcaster.buttonType UnlockTechTreeNode",
			"UnlockableTemplate Mothership.TechTreeItemState.nameLabel UnlockableTemplate/Name", "UnlockableTemplate Mothership.TechTreeItemState.cubeSprite UnlockableTemplate/Sprite",
			"UnlockableTemplate Mothership.TechTreeItemState.buttonLabel UnlockableTemplate/Cost", "LockedTemplate Mothership.TechTreeItemState.nameLabel LockedTemplate/Name",
			"LockedTemplate Mothership.TechTreeItemState.cubeSprite LockedTemplate/Sprite", "PurchasedTemplate Mothership.TechTreeItemState.nameLabel PurchasedTemplate/Name",
			"PurchasedTemplate Mothership.TechTreeItemState.cubeSprite PurchasedTemplate/Sprite",
			"UnlockTechTreeNodeDialog UnlockTechTreeNodeDialog.unlockWithTierTpButton UnlockTechTreeNodeDialog/UnlockWithTierTp", "UnlockWithTierTp Mothership.UIGenericButtonBroadcaster.buttonType UnlockTier",
			"UnlockTechTreeNodeDialog UnlockTechTreeNodeDialog.unlockWithUberButton UnlockTechTreeNodeDialog/UnlockWithUber", "UnlockWithUber Mothership.UIGenericButtonBroadcaster.buttonType UnlockUber",
			"UnlockTechTreeNodeDialog UnlockTechTreeNodeDialog.unlockCancelButton UnlockTechTreeNodeDialog/Cancel", "UnlockTechTreeNodeDialog/Cancel Mothership.UIGenericButtonBroadcaster.buttonType CancelUnlock",
			"UnlockWithTierTp Mothership.UIGenericButtonBroadcaster.listener UnlockTechTreeNodeDialog", "UnlockWithUber Mothership.UIGenericButtonBroadcaster.listener UnlockTechTreeNodeDialog",
			"UnlockTechTreeNodeDialog/Cancel Mothership.UIGenericButtonBroadcaster.listener UnlockTechTreeNodeDialog",
			"UnlockTechTreeNodeDialog UnlockTechTreeNodeDialog.insufficientTokensMessage UnlockTechTreeNodeDialog/InsufficientTokens",
			"RobotShopView RobotShopView.itemListGameObject RobotShopItemView", "RobotShopItemView RobotShopItemView.robotNameLabel RobotShopItemView/Name",
			"RobotShopItemView RobotShopItemView.buttonBroadcaster RobotShopItemView/Name", "RobotShopView/BuyRobot Mothership.UIGenericButtonBroadcaster.buttonType ShopBuy_BuyRobotButton",
			"RobotShopView/BuyRobot Mothership.UIGenericButtonBroadcaster.listener RobotShopView", "RobotShopView RobotShopView.confirmDialog RobotShopView/ConfirmDialog",
			"RobotShopView/ConfirmDialog/Buy Mothership.UIGenericButtonBroadcaster.buttonType Confirm", "RobotShopView/ConfirmDialog/Buy Mothership.UIGenericButtonBroadcaster.listener RobotShopView",
			"RobotShopView RobotShopView.notEnoughMoneyDialog RobotShopView/NotEnoughMoneyDialog", "RobotShopView/NotEnoughMoneyDialog/Close Mothership.UIGenericButtonBroadcaster.buttonType Cancel",
			"RobotShopView/NotEnoughMoneyDialog/Close Mothership.UIGenericButtonBroadcaster.listener RobotShopView",
			"BuyPremiumView BuyPremiumView.packTemplate BuyPremiumView/UIButtonBroadcasterUInt",
			"DepotCartView/Buy UIButton.onClick DepotCartView.Buy", "DepotCartView CustomClasses.UI.DepotCartView.robotPointsCostLabel DepotCartView/CartRobotPoints",
			"DepotCartView CustomClasses.UI.DepotCartView.galaxyCashCostLabel DepotCartView/CartGalaxyCash", "DepotCartView CustomClasses.UI.DepotCartView.sellPayLabel DepotCartView/CartSell",
			"FriendLayout/InviteFriend Mothership.UIGenericButtonBroadcaster.buttonType InviteUser", "FriendLayout/InviteFriend Mothership.UIGenericButtonBroadcaster.listener FriendLayout",
			"_platoonOwnerPanel/InviteToPlatoon Mothership.UIGenericButtonBroadcaster.buttonType InviteToPlatoon", "_platoonOwnerPanel/InviteToPlatoon Mothership.UIGenericButtonBroadcaster.listener PlatoonLayout",
			"_platoonMemberPanel/LeavePlatoon Mothership.UIGenericButtonBroadcaster.buttonType LeavePlatoon", "_platoonMemberPanel/LeavePlatoon Mothership.UIGenericButtonBroadcaster.listener PlatoonLayout",
			"PlatoonInvitePopup/AcceptPlatoonInvite Mothership.UIGenericButtonBroadcaster.buttonType AcceptPlatoonInvite",
			"PlatoonInvitePopup/AcceptPlatoonInvite Mothership.UIGenericButtonBroadcaster.listener PlatoonInvitePopup",
			"_friendPlayerList FriendPlayerList.rowTemplate _friendPlayerList/Friend", "_platoonPlayerList PlatoonPlayerList.rowTemplate _platoonPlayerList/Member",
			"_friendNotFoundPanel PanelFlasher.label _friendNotFoundPanel/Text",
			"buyNewGarageSlotObject/BuyWithRP Mothership.UIGenericButtonBroadcaster.buttonType CONFIRM_USE_ROBOPOINTS", "buyNewGarageSlotObject/BuyWithRP Mothership.UIGenericButtonBroadcaster.listener GarageView",
			"buyNewGarageSlotObject/BuyWithGC Mothership.UIGenericButtonBroadcaster.buttonType CONFIRM_PURCHASE_GARAGE_SLOT_DIALOG", "buyNewGarageSlotObject/BuyWithGC Mothership.UIGenericButtonBroadcaster.listener GarageView",
			"GarageView Mothership.GarageView.confirmDialog GarageView/ConfirmDialog", "GarageView/ConfirmDialog/Buy Mothership.UIGenericButtonBroadcaster.buttonType PURCHASE_GARAGE_SLOT_DIALOG",
			"GarageView/ConfirmDialog/Buy Mothership.UIGenericButtonBroadcaster.listener GarageView", "GarageView Mothership.GarageView.notEnoughMoneyDialog GarageView/NotEnoughMoneyDialog",
			"GarageView/NotEnoughMoneyDialog/Close Mothership.UIGenericButtonBroadcaster.buttonType CLOSE_PURCHASE_GARAGE_SLOT_DIALOG", "GarageView/NotEnoughMoneyDialog/Close Mothership.UIGenericButtonBroadcaster.listener GarageView",
			"GalaxyCashLabel UIButton.onClick GalaxyCashATMView.StartPurchase", "paymentPanel/PayPal Mothership.UIGenericButtonBroadcaster.buttonType BuyGCPayPal",
			"paymentPanel/PayPal Mothership.UIGenericButtonBroadcaster.listener GalaxyCashATMView",
			"EnterPlanetDialogue Mothership.EnterPlanetDialogue.battleOnlineButton BattleOnlineButton",
			"EnterPlanetDialogue Mothership.EnterPlanetDialogue.cooldownTimeSymbol {TIME}", "EnterPlanetDialogue Mothership.EnterPlanetDialogue.cooldownUnitSymbol {UNIT}",
			"EnterPlanetDialogue Mothership.EnterPlanetDialogue.originalText Next in {TIME} {UNIT}",
			"CubeSelectorLayout CubeSelectorLayout.panel CubeSelectorLayout/UIPanel", "CubeSelectorLayout CubeSelectorLayout.toggleButtonGroup CubeSelectorLayout/Categories",
			"CubeSelectorLayout/Categories/NoCategory UICubeCategoryButton.cubeCategory None",
			"CubeSelectorLayout/Categories/NoCategory UIToggleButtonBroadcaster.toggleObject CubeSelectorLayout/Categories/NoCategory/Toggled",
			"EnterPlanetDialogue Mothership.EnterPlanetDialogue.matchModeButton MatchModeButton", "EnterPlanetDialogue Mothership.EnterPlanetDialogue.classicModeButton ClassicModeButton",
			"EnterPlanetDialogue Mothership.EnterPlanetDialogue.challengeButton PlatoonChallengeButton", "EnterPlanetDialogue Mothership.EnterPlanetDialogue.megaBossButton MegabossBattleButton",
			"HUDRobotTierGauge Mothership.HUDRobotTierGauge.tierValueLabel HUDRobotTierGauge/Tier", "HUDRobotTierGauge Mothership.HUDRobotTierGauge.tierMarkerSprite HUDRobotTierGauge/Marker",
			"MothershipPropActivator Mothership.MothershipPropActivator.leaderboardView LeaderboardView", "LeaderboardView Mothership.LeaderboardView.playerTierAndLeague LeaderboardView/TierAndLeague",
			"FriendsLeaderboardView Mothership.FriendsLeaderboardView.leaderboardTier FriendsLeaderboardView/Tier", "HintSystemWidget HintSystemWidget.HintLabel HintSystemWidget/HintLabel",
			"TechTree/TechPointsExchange UIButton.onClick TechPointsTradeView.SetActive", "TechPointsTradeView TechPointsTradeView.uberTechPointsItem TechPointsTradeView/UberTechPoints",
			"TechPointsTradeView TechPointsTradeView.transactionGcItem TechPointsTradeView/GalaxyCash", "TechPointsTradeView TechPointsTradeView.transactionExchangedTPsItem TechPointsTradeView/Exchanged",
			"TechPointsTradeView TechPointsTradeView.startTransactionButton TechPointsTradeView/Confirm",
			"TechPointsTradeView/Confirm Mothership.UIGenericButtonBroadcaster.buttonType TechPointExchangeConfirm", "TechPointsTradeView/Confirm Mothership.UIGenericButtonBroadcaster.listener TechPointsTradeView",
			"TechPointsTradeView/Cancel Mothership.UIGenericButtonBroadcaster.buttonType TechPointExchangeCancel", "TechPointsTradeView/Cancel Mothership.UIGenericButtonBroadcaster.listener TechPointsTradeView",
			"TechPointsTradeView/Tier1 TechPointsTradeTierView.techPointsLabel TechPointsTradeView/Tier1/TechPoints", "Tier1 TechPointsTradeTierView.tierValue 1",
			"Tier1/Exchange Mothership.UIGenericButtonBroadcaster.buttonType TechPointExchange", "Tier1/Exchange Mothership.UIGenericButtonBroadcaster.listener Tier1",
			"TechPointsTradeView/Tier2 TechPointsTradeTierView.techPointsLabel TechPointsTradeView/Tier2/TechPoints", "Tier2 TechPointsTradeTierView.tierValue 2",
			"Tier2/Exchange Mothership.UIGenericButtonBroadcaster.buttonType TechPointExchange", "Tier2/Exchange Mothership.UIGenericButtonBroadcaster.listener Tier2",
			"InsufficientFundsDialog/Close Mothership.UIGenericButtonBroadcaster.buttonType Cancel", "InsufficientFundsDialog/Close Mothership.UIGenericButtonBroadcaster.listener InsufficientFundsDialog",
			"PauseMenuWidget PauseMenuWidget.singlePlayerPauseMenuObject PauseMenuWidget/PauseMenu", "PauseMenuWidget PauseMenuWidget.quitConfirmDialog PauseMenuWidget/QuitConfirmDialog",
			"PauseMenu/QuitGame Mothership.UIGenericButtonBroadcaster.buttonType QuitGame", "PauseMenu/QuitGame Mothership.UIGenericButtonBroadcaster.listener PauseMenuWidget",
			"QuitConfirmDialog/Confirm Mothership.UIGenericButtonBroadcaster.buttonType Confirm", "QuitConfirmDialog/Confirm Mothership.UIGenericButtonBroadcaster.listener PauseMenuWidget",
			"QuitConfirmDialog/Cancel Mothership.UIGenericButtonBroadcaster.buttonType Cancel", "QuitConfirmDialog/Cancel Mothership.UIGenericButtonBroadcaster.listener PauseMenuWidget",
			"PlatoonReadyForBattleView PlatoonReadyForBattleView.waitingForLocalPlayerText Your platoon is waiting for you",
			"PlatoonReadyForBattleView PlatoonReadyForBattleView.waitingForRemotePlayerText Waiting for your platoon",
			"PlatoonReadyForBattleView PlatoonReadyForBattleView.allPlayersPresentText Your platoon is in the queue",
			"GarageView Mothership.GarageView.garageSlotObject GarageView/Bay", "Bay Mothership.GarageSlot.buttonBroadcaster Bay/Name",
			"Bay Mothership.GarageSlot.robotNameLabel Bay/Name", "Bay Mothership.GarageSlot.robotRatingLabel Bay/Tier",
			"Bay Mothership.GarageSlot.bigLabel Bay/Number", "Bay Mothership.GarageSlot.smallLabel Bay/Number",
			"Bay Mothership.GarageSlot.bigLabelTitle Bay/Label_BayTitle", "Bay Mothership.GarageSlot.smallLabelTitle Bay/Label_BayTitle",
			"Bay/Label_BayTitle UIButton.tweenTarget Bay/Label_BayTitle", "Bay/Icon UIButton.tweenTarget Bay/Icon/small Sprite_GreyBackground",
			"Bay/Icon/small Sprite_GreyBackground UISprite.spriteName Sprite_GreyBackground",
			"Bay Mothership.GarageSlot.bigx2Label Bay/x2", "Bay Mothership.GarageSlot.smallx2Label Bay/x2",
			"GarageView/Select Mothership.UIGenericButtonBroadcaster.buttonType SELECT_GARAGE_SLOT", "GarageView/Select Mothership.UIGenericButtonBroadcaster.listener GarageView",
			"GarageView Mothership.GarageView.robotNameInput GarageView/robotNameInput", "GarageView/robotNameInput UIInput.onSubmit GarageView.OnRobotNameChange",
			"SellRobotListener SellRobotListener.startSellRobotButton SellRobotListener/SellRobot", "SellRobotListener/SellRobot Mothership.UIGenericButtonBroadcaster.buttonType Confirm",
			"SellRobotListener/SellRobot Mothership.UIGenericButtonBroadcaster.listener SellRobotListener", "SellRobotDialog SellRobotDialog.saleEarningLabel SellRobotDialog/Earning",
			"SellRobotDialog/Confirm UIButton.onClick SellRobotDialog.OnConfirmClicked", "SellRobotDialog/Cancel UIButton.onClick SellRobotDialog.OnCancelClicked",
			"PlatoonReadyForBattleView PlatoonReadyForBattleView.textLabel PlatoonReadyForBattleView/textLabel" } },
		// A blank prefab's objects, under the type of its stood-in script (or the prefab's name): made below it, the script's methods their handlers;
		// a script without a field is added to its object; an object after "-" lies hidden.
		{ "MissingCubesErrorScreenView", new[] { "DepotButton UIButton.onClick OnClickDepot" } },
		// The robot selector's button (a carousel entry; its name lies on its select button, where a click on the name lands) and the battle selector's switch button.
		{ "RobotSelectorButton", new[] { "buttonTemplate CustomClasses.UI.RobotSwitching.RobotSelectorButton.robotNameText selfButton",
			"selfButton UnityEngine.UI.Button.m_OnClick OnSelectPressed", "clearSelectionButton UnityEngine.UI.Button.m_OnClick OnClearPressed",
			"goToRobotButton UnityEngine.UI.Button.m_OnClick OnGoToPressed" } },
		{ "RobotSelectorSimulation", new[] { "confirmationButton UnityEngine.UI.Button.m_OnClick RobotSelector.SwitchButtonPressed" } },
		// The editor's paint mode display: the bucket fill's countdown, and the paint mode's key hint, shown in paint mode.
		{ "PaintModeIndicatorDisplay", new[] { "BucketFillTimer CustomClasses.UI.Mothership.BucketFillChargeUpTimer._timerLabel BucketFillTimer/Label",
			"PaintModeHint CustomClasses.UI.Mothership.ToggleOnPaintMode.showInPaintMode True", "PaintModeHint/PaintBucketKey CustomClasses.UI.KeybindDisplay.axisName PaintBucket",
			"PaintModeHint/PaintBucketKey CustomClasses.UI.KeybindDisplay.bindingText PaintModeHint/PaintBucketKey" } },
		// The battle's exit dialog (a prefab of the scene's LoadingScreenSelector): its Confirm and Cancel.
		{ "ExitPlanetDialog", new[] { "Confirm Mothership.UIGenericButtonBroadcaster.buttonType Confirm", "Confirm Mothership.UIGenericButtonBroadcaster.listener ExitPlanetDialog",
			"Cancel Mothership.UIGenericButtonBroadcaster.buttonType Cancel", "Cancel Mothership.UIGenericButtonBroadcaster.listener ExitPlanetDialog" } },
		{ "battle", battlePauseMenus },
		{ "multiplayer", battlePauseMenus },
		{ "custommap", battlePauseMenus },
		{ "damagesimulator", battlePauseMenus },
		// The pilot seat's cube (5EA70001 in the stand-in's cube list): its simulation cube (a prefab, hidden until the cube factory shows its copy)
		// holds the name plate, a script and the label it fills.
		{ "5EA70001", new[] { "-simulationCube RobotNameWriter", "simulationCube/RobotName UILabel" } },
		// The respawn modes' player HUD (a prefab of the scene's LoadingScreenSelector): the spectator view, hidden until the spectator mode, with its respawn hint.
		{ "HUD_Players_Crystal", new[] { "-SpectatorView Simulation.EnableOnSpectatorMode", "SpectatorView/SpectatorHint Simulation.SpectatorHintView.hintLabel SpectatorView/SpectatorHint/Text",
			"SpectatorHint Simulation.SpectatorHintView.hintTexture SpectatorView/SpectatorHint/Image" } },
	};

	// What a scene object's list holds (type.field), by name: blank prefabs outside the scene, scene objects below their holder (a table's rows:
	// row/child,child...), or plain entries (one AI spawn level: the spawner's levels when the practice battle's robots don't come from the server).
	static readonly Dictionary<string, string[]> lists = new Dictionary<string, string[]>
	{
		{ "LoadingScreenSelector.loadingScreens", new[] { "FadeInLoadingDialog", "GenericLoadingDialog", "ErrorDialog", "Simulation.ExitPlanetDialog",
			"HUD_Players_Crystal" } },
		{ "SpawnPoints.spawningPoints", new[] { "SpawningPoint" } },
		{ "AISpawner.AISpawnLeveled", new[] { "AISpawnLevel" } },
		{ "GalaxyCashATMView.labels", new[] { "GalaxyCashLabel" } },
		{ "ChatWidget.serverText", new[] { "ChatLine0", "ChatLine1", "ChatLine2", "ChatLine3", "ChatLine4", "ChatLine5" } },
		{ "BattleCountdownScreen.robotsOnline", Rows("RobotsOnline") },
		{ "BattleCountdownScreen.challengersOnline", Rows("ChallengersOnline") },
		{ "BattleCountdownScreen.megabotsOnline", Rows("MegabotsOnline") },
		{ "BattleCountdownScreen.serversOnline", Rows("ServersOnline") },
		{ "BattleCountdownScreen.battlesToday", Rows("BattlesToday") },
		{ "BattleScoreScreenRow.sideButtons", new[] { "InviteFriend", "StartFriendChat" } },
		{ "LeaderboardView.playerLines", Lines("LeagueLine", "Label Rank,Label name,Label Ave Score,box grey stripe") },
		{ "FriendsLeaderboardView.playerLines", Lines("FriendLine", "Label Rank,Label name,Label Ave Score,box grey stripe,sprite head") },
		{ "TdmScoresWidget._teamSliders", new[] { "AllyScoreBar", "EnemyScoreBar" } },
		{ "TdmScoresWidget._teamDisplays", new[] { "AllyScore", "EnemyScore" } },
		{ "TdmScoresWidget._teamPercentagesDisplays", new[] { "AllyPercentage", "EnemyPercentage" } },
		{ "TdmScoresWidget._targetScoreDisplays", new[] { "TargetScore" } },
	};

	// The battle's views that its presenters fill, in each scene that builds MainSimulation's HUD (the spectator's respawn hint is in the
	// respawn modes' player HUD, HUD_Players_Crystal).
	static string[] BattleViews()
	{
		return new[] { "CustomClasses.Common.GUI.GameTimerUnityUI", "Simulation.OverclockLevelView", "HUDCrosshairCubeHit", "Simulation.SpotCooldownDisplay", "Simulation.SpottedMarkerView",
			"-Simulation.PlayAnimationOnSpectatorModeSwitch", "CursorModeObjectToggler", "DisableOnGUIOpen", "HUDCursorModeHider", "Simulation.OverclockLevelUpEffectData", "VisibleOnScreenData" };
	}

	// A table of the scene's rows: one entry a tier.
	static string[] Rows(string name)
	{
		return Enumerable.Range(0, 10).Select(i => name + i).ToArray();
	}

	// A table's rows as scene objects (row/child,child...), each holding the children its code looks up by name.
	static string[] Lines(string name, string children)
	{
		return Rows(name).Select(row => row + "/" + children).ToArray();
	}

	static int escaped;

	// player <scene | file.rc15replay> [-frames N] [-click <object>[@<frame>]]... [-type <input> <text>[@<frame>]]... [-print <object>[@<frame>]]... [-key <key or button>[@<frame>]]...
	// [-hold <key or button> <frames>[@<frame>]]... [game arguments...]:
	// the game reads its own arguments from the command line; a person's input runs at the end of its frame (default: half the run), in the order given;
	// -print writes the text of the labels (NGUI's and the UI's) shown at or below an object.
	static int Main(string[] args)
	{
		string scene = args.Length > 0 ? args[0] : "login";
		if (scene.EndsWith(".rc15replay", StringComparison.OrdinalIgnoreCase))
			scene = "mothership";
		int at = Array.IndexOf(args, "-frames");
		int frames = at >= 0 && at + 1 < args.Length ? int.Parse(args[at + 1]) : 10;
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.GetDirectoryName(Path.GetDirectoryName(AppContext.BaseDirectory)));
		Application.logMessageReceived += OnLog;
		GameObject.stoodIn = HandToRoot;
		try
		{
			GameServers.GameServer.Start();
			BlankAtlas();
			if (scene != "login")
				StartSession();
			Component root = Load(scene);
			EngineLoop.LevelLoaded += level => Load(level == CustomMaps.VanillaMaps[0] ? "mothership" : level.StartsWith("DamageSimulator") ? "damagesimulator"
				: CustomMaps.IsCustomMap(level) ? "custommap" : WorldSwitching.IsMultiplayer() ? "multiplayer" : "battle");
			var inputs = new List<(int frame, string option, string target, string text)>();
			for (int i = 0; i + 1 < args.Length; i++)
				if (args[i] == "-click" || args[i] == "-print" || args[i] == "-key" || (args[i] == "-type" || args[i] == "-hold") && i + 2 < args.Length)
				{
					string option = args[i], target = args[++i], text = option == "-type" || option == "-hold" ? args[++i] : null;
					inputs.Add((text != null ? AtFrame(ref text, frames / 2) : AtFrame(ref target, frames / 2), option, target, text));
				}
			int ran = 0;
			foreach (var input in inputs.OrderBy(input => input.frame))
			{
				EngineLoop.RunFrames(input.frame - ran);
				if (EngineLoop.quit)
					break;
				ran = Math.Max(ran, input.frame);
				if (!Press(input.option, input.target, input.text))
					return 3;
			}
			EngineLoop.RunFrames(frames - ran);
			frames = Math.Max(frames, ran);
			if (EngineLoop.quit)
				Console.WriteLine("the game quit at frame " + Time.frameCount);
			Console.WriteLine("scene " + scene + ": root " + root.GetType().FullName + ", " + frames + " frames, level " + Application.loadedLevelName);
			// The game's time stands still while its time scale is 0 (a pause).
			Console.WriteLine(FormattableString.Invariant($"game time {Time.time:0.00} s of {Time.unscaledTime:0.00} s"));
			foreach (MonoBehaviour context in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
				for (Type t = context.GetType(); t != null; t = t.BaseType)
					if (t.IsGenericType && t.GetGenericTypeDefinition().Name == "UnityContext`1")
					{
						Type rootType = t.GetGenericArguments()[0];
						object built = t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic).First(f => f.FieldType == rootType).GetValue(context);
						object container = built?.GetType().GetProperty("container")?.GetValue(built);
						Console.WriteLine("context " + context.GetType().Name + ": " + rootType.Name + (built == null ? " not built" : " built, container " + (container?.GetType().Name ?? "null")));
					}
			MonoBehaviour[] live = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>();
			Console.WriteLine("behaviours " + live.Length + ": " + string.Join(", ", live.Select(b => b.GetType().Name).Distinct()));
			Console.WriteLine("escaped exceptions " + escaped);
			return escaped == 0 ? 0 : 1;
		}
		catch (Exception e)
		{
			Console.Error.WriteLine(e);
			return 2;
		}
	}

	// The bundle files are not here: the UI atlas that loading the DynamicUI bundle hands the game is a blank, as every asset of a missing bundle.
	static void BlankAtlas()
	{
		GameObject atlas = GameObject.BlankPrefab("UIAtlas");
		Type.GetType("CustomClasses.UI.UIAtlasUtility, Assembly-CSharp", true).GetMethod("SetUIAtlas", BindingFlags.Static | BindingFlags.NonPublic)
			.Invoke(null, new object[] { atlas.AddComponent<UIAtlas>() });
	}

	// A later scene starts as the login and loading scenes leave the game: their local steps have run (data and assets folders, Config.xml,
	// cube tag and description files); no server is reached.
	static void StartSession()
	{
		Assembly game = Assembly.Load("Assembly-CSharp");
		game.GetType("CustomClasses.PersistentDataFolder", true).GetMethod("Start", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
		game.GetType("CustomClasses.AssetsFolder", true).GetMethod("Start", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
		var localData = (Svelto.Tasks.SerialTaskCollection)game.GetType("InitialiseAndLoadLevel", true)
			.GetMethod("LoadLocalData", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
		bool loaded = false;
		localData.onComplete += () => loaded = true;
		TaskRunner.Instance.Run(localData);
		for (int i = 0; i < 30 && !loaded; i++)
			EngineLoop.RunFrames(1);
	}

	// The scene's first object is its root; the others lie below it, so a context finds them.
	static Component Load(string scene)
	{
		string[] typeNames;
		if (!scenes.TryGetValue(scene, out typeNames))
			throw new ArgumentException("unknown scene " + scene + "; one of: " + string.Join(", ", scenes.Keys) + ", or a .rc15replay file");
		Component root = null;
		foreach (string typeName in typeNames)
		{
			int slash = typeName.LastIndexOf('/');
			string[] tagged = typeName.Substring(slash + 1).TrimStart('-').Split('#');
			Type type = Type.GetType(tagged[0] + ", Assembly-CSharp", true);
			Component built = Build(type.Name, type, 2);
			if (tagged.Length > 1)
			{
				built.gameObject.tag = tagged[1];
				built.gameObject.AddComponent<Camera>();
			}
			if (root == null)
				root = built;
			else if (slash == 0)
				built.gameObject.SetActive(true);
			else
			{
				built.transform.SetParent(slash < 0 ? root.transform : root.transform.Find(typeName.Substring(0, slash).TrimStart('-')));
				built.gameObject.SetActive(!typeName.StartsWith("-"));
			}
			if (places.TryGetValue(built.name, out Vector3 place))
				built.transform.position = place;
		}
		string[] wires;
		if (wiring.TryGetValue(scene, out wires))
			foreach (string[] wire in wires.Select(WireParts))
				Wire(wire, root);
		root.gameObject.SetActive(true);
		return root;
	}

	// A wire's object (a name may hold spaces), its component.field (the first word with a dot) and the value; or an object and a script alone.
	static string[] WireParts(string wire)
	{
		Match parts = Regex.Match(wire, @"^(.+?) (\S+\.\S+) (.*)$");
		return parts.Success ? new[] { parts.Groups[1].Value, parts.Groups[2].Value, parts.Groups[3].Value } : wire.Split(' ');
	}

	// One wire of the scene's settings: object, component.field, value, found or made below the root.
	static void Wire(string[] wire, Component root)
	{
		GameObject go = SceneObject(wire[0].TrimStart('-'), root);
		if (wire[0].StartsWith("-"))
			go.SetActive(false);
		int dot = wire.Length > 2 ? wire[1].LastIndexOf('.') : wire[1].Length;
		Type uiType = Type.GetType(wire[1].Substring(0, dot) + ", Assembly-CSharp") ?? Type.GetType(wire[1].Substring(0, dot) + ", UnityEngine", true);
		Component ui = go.transform.GetComponents(uiType).FirstOrDefault() ?? go.AddComponent(uiType);
		if (wire.Length < 3)
			return;
		FieldInfo field = uiType.GetField(wire[1].Substring(dot + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		// A reference's blank, wired to a path that ends in its own name, is put at that place (it holds the scripts its users ask of it).
		int slash = wire[2].LastIndexOf('/');
		if (field.GetValue(ui) is Component blank && blank.transform.parent == null && slash > 0 && blank.name == wire[2].Substring(slash + 1))
			blank.transform.SetParent(SceneObject(wire[2].Substring(0, slash), root).transform);
		if (field.FieldType == typeof(List<EventDelegate>))
			((List<EventDelegate>)field.GetValue(ui)).Add(new EventDelegate((EventDelegate.Callback)Call(wire[2], root, typeof(EventDelegate.Callback))));
		else if (field.GetValue(ui) is UnityEngine.Events.UnityEvent unityEvent)
			unityEvent.AddPersistentListener((UnityEngine.Events.UnityAction)Call(wire[2], root, typeof(UnityEngine.Events.UnityAction)));
		else if (field.FieldType == typeof(GameObject))
			field.SetValue(ui, SceneObject(wire[2], root));
		else if (typeof(Component).IsAssignableFrom(field.FieldType))
		{
			GameObject value = SceneObject(wire[2], root);
			// The placeholder that the build left outside the scene for the reference is gone.
			if (field.GetValue(ui) is Component left && left.gameObject.placeholder && left.transform.parent == null && left.gameObject != value)
				UnityEngine.Object.Destroy(left.gameObject);
			field.SetValue(ui, value.transform.GetComponents(field.FieldType).FirstOrDefault() ?? value.AddComponent(field.FieldType));
		}
		else
			field.SetValue(ui, field.FieldType == typeof(string) ? wire[2] : field.FieldType.IsEnum ? Enum.Parse(field.FieldType, wire[2]) : Convert.ChangeType(wire[2], field.FieldType));
	}

	// A scene object by name or path: the root's own, hidden ones included, then the other active ones; made when the scene has none (a dialog or a template hidden).
	static GameObject SceneObject(string path, Component root)
	{
		string[] names = path.Split('/');
		Transform found = root.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == names[0]) ?? GameObject.Find(names[0])?.transform;
		if (names.Length > 1)
			found = found?.Find(string.Join("/", names.Skip(1)));
		if (found != null)
			return found.gameObject;
		GameObject made = new GameObject(names[names.Length - 1]);
		made.SetActive(!made.name.EndsWith("Dialog", StringComparison.OrdinalIgnoreCase) && !made.name.EndsWith("Template"));
		made.transform.SetParent(names.Length > 1 ? SceneObject(string.Join("/", names.Take(names.Length - 1)), root).transform : root.transform);
		if (!EngineLoop.gameObjects.Contains(made.transform.root.gameObject))
			EngineLoop.gameObjects.Remove(made);
		if (places.TryGetValue(made.name, out Vector3 place))
			made.transform.position = place;
		return made;
	}

	// The method an event calls, as a delegate of the event's type.
	static Delegate Call(string target, Component root, Type callType)
	{
		int dot = target.LastIndexOf('.');
		string method = target.Substring(dot + 1);
		if (method == "SetActive")
		{
			GameObject shown = SceneObject(target.Substring(0, dot), root);
			Action show = () => shown.SetActive(true);
			return Delegate.CreateDelegate(callType, show.Target, show.Method);
		}
		Component script = dot < 0 ? root : SceneObject(target.Substring(0, dot), root).GetComponents<MonoBehaviour>()
			.First(b => b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null);
		return Delegate.CreateDelegate(callType, script, method);
	}

	// Takes a value's "@<frame>" suffix off; without one, the frame given.
	static int AtFrame(ref string value, int frame)
	{
		int at = value.LastIndexOf('@');
		if (at < 0 || !int.TryParse(value.Substring(at + 1), out int parsed))
			return frame;
		value = value.Substring(0, at);
		return parsed;
	}

	static GameObject selected;

	// A click is what UICamera sends for a mouse click on the first active object of that name (or path a/b), else on the first label showing
	// that text; the pressed object takes the selection, a disabled button none (its collider is off). Typing fills an input and submits it, as Enter does. A key is pressed for one frame, a held one for its frames.
	static bool Press(string option, string target, string text)
	{
		if (option == "-key" || option == "-hold")
		{
			Input.Press(target, text == null ? 1 : int.Parse(text));
			return true;
		}
		GameObject go = GameObject.Find(target) ?? (option == "-click" ? UnityEngine.Object.FindObjectsOfType<UILabel>().FirstOrDefault(l => l.text == target)?.gameObject
			?? UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().FirstOrDefault(l => l.text == target)?.gameObject : null);
		UIInput input = go?.GetComponents<UIInput>().FirstOrDefault();
		if (go == null || option == "-type" && input == null)
		{
			IEnumerable<MonoBehaviour> takers = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
				.Where(b => option == "-type" ? b is UIInput : b.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null);
			Console.Error.WriteLine(option + " " + target + ": no active " + (option == "-type" ? "input" : "object") + " of that name at frame " + Time.frameCount
				+ "; active ones taking it: " + string.Join(", ", takers.Select(b => b.name).Distinct()));
			return false;
		}
		if (option == "-type")
		{
			input.isSelected = true;
			input.value = text;
			input.Submit();
			return true;
		}
		if (option == "-print")
		{
			foreach (UILabel label in go.GetComponentsInChildren<UILabel>().Where(l => l.text.Length > 0))
				Console.WriteLine("label " + label.name + ": " + label.text);
			foreach (UnityEngine.UI.Text label in go.GetComponentsInChildren<Transform>().SelectMany(t => t.GetComponents<UnityEngine.UI.Text>()).Where(l => l.text?.Length > 0))
				Console.WriteLine("label " + label.name + ": " + label.text);
			foreach (UISlider slider in go.GetComponentsInChildren<Transform>().SelectMany(t => t.GetComponents<UISlider>()))
				Console.WriteLine("slider " + slider.name + ": " + slider.value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture));
			return true;
		}
		if (go.GetComponents<UIButton>().Any(button => !button.isEnabled))
		{
			Console.WriteLine(option + " " + target + ": a disabled button takes no click");
			return true;
		}
		UICamera.Notify(go, "OnPress", true);
		if (selected != go)
		{
			UICamera.Notify(selected, "OnSelect", false);
			selected = go;
			UICamera.Notify(go, "OnSelect", true);
		}
		UICamera.Notify(go, "OnPress", false);
		UICamera.Notify(go, "OnClick", null);
		return true;
	}

	// A scene object is built inactive and its scene references are filled (placeholders, a few levels deep, an unset text empty as the engine's
	// serializer leaves it); like a placeholder, it holds any script asked of it.
	static Component Build(string name, Type type, int depth)
	{
		GameObject go = new GameObject(name) { placeholder = true };
		go.SetActive(false);
		Component built = go.AddComponent(type);
		for (Type t = type; depth > 0 && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly)
				{
					if (lists.TryGetValue(t.Name + "." + f.Name, out string[] names))
						f.SetValue(built, List(f.FieldType, names, built.transform, depth - 1));
					else if (f.GetValue(built) == null)
						f.SetValue(built, Placeholder(f, depth - 1));
				}
		return built;
	}

	static object List(Type listType, string[] names, Transform holder, int depth)
	{
		Type element = listType.IsArray ? listType.GetElementType() : listType.GetGenericArguments()[0];
		Array items = Array.CreateInstance(element, names.Length);
		for (int i = 0; i < names.Length; i++)
		{
			if (element == typeof(GameObject) && names[i].Contains('/'))
			{
				string[] row = names[i].Split('/');
				GameObject line = new GameObject(row[0]) { placeholder = true };
				line.transform.SetParent(holder);
				foreach (string child in row[1].Split(','))
					new GameObject(child) { placeholder = true }.transform.SetParent(line.transform);
				items.SetValue(line, i);
			}
			else if (element == typeof(GameObject))
				items.SetValue(Prefab(names[i]), i);
			else if (typeof(Component).IsAssignableFrom(element))
			{
				Component part = Build(names[i], element, depth);
				part.transform.SetParent(holder);
				part.gameObject.SetActive(true);
				items.SetValue(part, i);
			}
			else
				items.SetValue(Activator.CreateInstance(element), i);
		}
		return listType.IsArray ? items : Activator.CreateInstance(listType, items);
	}

	// A blank prefab outside the scene; one named by a script's type holds that script, and the objects wired under the type (e.g. a dialog's buttons);
	// another holds the objects wired under its name.
	static GameObject Prefab(string name)
	{
		Type script = Type.GetType(name + ", Assembly-CSharp");
		if (script == null && wiring.TryGetValue(name, out string[] wires))
		{
			GameObject blank = GameObject.BlankPrefab(name);
			foreach (string[] wire in wires.Select(WireParts))
				Wire(wire, blank.transform);
			return blank;
		}
		if (script == null)
			return GameObject.BlankPrefab(name);
		GameObject prefab = GameObject.BlankPrefab(script.Name);
		prefab.StandIn(script);
		foreach (Transform part in prefab.GetComponentsInChildren<Transform>(true))
			EngineLoop.gameObjects.Remove(part.gameObject);
		return prefab;
	}

	// A dialog lies hidden in the scene until it is shown; a serializable class is never empty in a scene.
	static object Placeholder(FieldInfo f, int depth)
	{
		Type t = f.FieldType;
		bool shown = !f.Name.EndsWith("Dialog", StringComparison.OrdinalIgnoreCase);
		if (t == typeof(GameObject))
		{
			GameObject go = new GameObject(f.Name) { placeholder = true };
			go.SetActive(shown);
			return go;
		}
		if (t == typeof(string))
			return string.Empty;
		if (t == typeof(AnimationCurve))
			return new AnimationCurve();
		if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract)
			return t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)
				|| t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : null;
		Component placeholder = Build(f.Name, t, depth);
		placeholder.gameObject.SetActive(shown);
		return placeholder;
	}

	// A script stood in on an object whose scripts were handed to a root (a context's scene object, a prefab built through its factory: Svelto's
	// destroy handler holds that root; one copied with its object holds none) is handed to that root too, as the object would have held it.
	static void HandToRoot(Component script)
	{
		Fill(script);
		if (!(script is MonoBehaviour behaviour) || behaviour is IDontInject)
			return;
		for (Transform t = script.transform; t != null; t = t.parent)
			foreach (Svelto.Context.Unity.Internal.GameObjectDestroyedHandlerNew handler in t.GetComponents<Svelto.Context.Unity.Internal.GameObjectDestroyedHandlerNew>())
			{
				var root = (Svelto.Context.IUnityContext)typeof(Svelto.Context.Unity.Internal.GameObjectDestroyedHandlerNew)
					.GetField("_root", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(handler);
				if (root == null)
					continue;
				root.OnMonoBehaviourAdded(behaviour);
				return;
			}
	}

	// A stood-in script is a blank prefab's: its lists hold what the scene data gives them (as a scene object's), a reference to an abstract
	// graphic a blank image; the prefab's objects wired under the script's type or the prefab's name are made below it, their handlers the script's.
	static void Fill(Component script)
	{
		foreach (string key in new[] { script.GetType().Name, script.name })
			if (wiring.TryGetValue(key, out string[] wires))
				foreach (string[] wire in wires.Select(WireParts))
					Wire(wire, script);
		for (Type t = script.GetType(); t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (lists.TryGetValue(t.Name + "." + f.Name, out string[] names))
					f.SetValue(script, List(f.FieldType, names, script.transform, 1));
				else if (f.FieldType.IsAbstract && typeof(UnityEngine.UI.Graphic).IsAssignableFrom(f.FieldType) && f.GetValue(script) == null)
					f.SetValue(script, Build(f.Name, typeof(UnityEngine.UI.Image), 0));
	}

	// An exception the engine caught (it escaped a script message or coroutine) counts against the run; one the code logs itself does not.
	static void OnLog(string condition, string stackTrace, LogType type)
	{
		if (type != LogType.Exception)
			return;
		Type caller = new StackTrace().GetFrames().Select(f => f.GetMethod()?.DeclaringType)
			.FirstOrDefault(t => t != null && t != typeof(UnityPlayer) && t != typeof(UnityEngine.Debug) && t != typeof(Application));
		if (caller != null && caller.Assembly == typeof(Application).Assembly)
		{
			escaped++;
			Console.Error.WriteLine("escaped a script: " + condition + "\n" + stackTrace);
		}
	}
}
