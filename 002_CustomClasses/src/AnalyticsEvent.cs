/// <summary>
/// Forwards game events to GameAnalyticsHelper, each method a thin wrapper that fixes the event
/// name and any category strings. Many methods also send a second Funnel01 event, whose numbered
/// step string places the action in the player's progression. Two static timestamps throttle the
/// player-move and vehicle-move events to one send per 60 seconds of Time.time. Reward methods send
/// premium status as Standard or Premium, send the tier as a string and cast uint amounts to int.
/// The currency purchase overload that takes no revenue figure estimates the revenue from a
/// piecewise price table.
/// </summary>
internal static class AnalyticsEvent
{
	/// <summary>
	/// Holds the Time.time of the last sent MovedVehicle event. Starting at -60 means a first call
	/// at Time.time 0 is still blocked (0 - -60 = 60 is not greater than 60), while any later time
	/// passes.
	/// </summary>
	private static float _timeSinceLastMovedVehicleEvent = -60f;

	/// <summary>
	/// Same throttle timestamp for PlayerMove, checked and updated only by BI_PlayerMove.
	/// </summary>
	private static float _timeSinceLastPlayerMoveEvent = -60f;

	public static void BI_OnClickLoginButton(string username)
	{
		GameAnalyticsHelper.TrackLogIn(username);
	}

	public static void BI_OnClickRegisterButton(string username)
	{
		GameAnalyticsHelper.TrackSignUp(username);
	}

	public static void SetCurrentBuild(string build)
	{
		GameAnalyticsHelper.SetCurrentBuild(build);
	}

	public static void BI_RegistrationSucceed()
	{
		GameAnalyticsHelper.TrackEvent("RegistrationSucceed");
	}

	/// <summary>
	/// Mothership start sends both the StartStop event and the first funnel step, 010_GameStart.
	/// </summary>
	public static void BI_MothershipStarts()
	{
		GameAnalyticsHelper.TrackEvent("StartStop", "Start", "Mothership");
		GameAnalyticsHelper.TrackEvent("Funnel01", "010_GameStart");
	}

	public static void BI_MothershipStop()
	{
		GameAnalyticsHelper.TrackEvent("StartStop", "Stop", "Mothership");
	}

	public static void BI_SimulationStarts(string levelName)
	{
		GameAnalyticsHelper.TrackEvent("StartStop", "Start", levelName);
	}

	/// <summary>
	/// Stopping a simulation closes its StartStop pair under the level name the caller passes and
	/// records the funnel step for returning to the mothership.
	/// </summary>
	public static void BI_SimulationStop(string levelName)
	{
		GameAnalyticsHelper.TrackEvent("StartStop", "Stop", levelName);
		GameAnalyticsHelper.TrackEvent("Funnel01", "050_BackToMothership");
	}

	public static void BI_PlayerMove()
	{
		// Allows one send per window. With the last send at 100, a call at 150 is dropped, and a
		// call at 161 sends and moves the timestamp to 161.
		if (UnityEngine.Time.time - _timeSinceLastPlayerMoveEvent > 60f)
		{
			_timeSinceLastPlayerMoveEvent = UnityEngine.Time.time;
			GameAnalyticsHelper.TrackEvent("PlayerMove");
			GameAnalyticsHelper.TrackEvent("Funnel01", "020_PlayerMove");
		}
	}

	public static void BI_GotIntoSeat()
	{
		GameAnalyticsHelper.TrackEvent("GotIntoSeat");
		GameAnalyticsHelper.TrackEvent("Funnel01", "030_GotIntoSeat");
	}

	public static void BI_MovedVehicle()
	{
		// Uses its own timestamp, so the vehicle throttle and the player throttle never block each
		// other.
		if (UnityEngine.Time.time - _timeSinceLastMovedVehicleEvent > 60f)
		{
			_timeSinceLastMovedVehicleEvent = UnityEngine.Time.time;
			GameAnalyticsHelper.TrackEvent("MovedVehicle");
			GameAnalyticsHelper.TrackEvent("Funnel01", "040_MovedVehicle");
		}
	}

	public static void BI_PlaceCube(string cubeName)
	{
		GameAnalyticsHelper.TrackEvent("PlaceCube", cubeName);
		GameAnalyticsHelper.TrackEvent("Funnel01", "080_PlaceFirstCube");
	}

	public static void BI_AccessInventory()
	{
		GameAnalyticsHelper.TrackEvent("AccessInventory");
		GameAnalyticsHelper.TrackEvent("Funnel01", "060_AccessInventory");
	}

	public static void BI_SelectedDifferentCube()
	{
		GameAnalyticsHelper.TrackEvent("SelectedDifferentCube");
		GameAnalyticsHelper.TrackEvent("Funnel01", "070_SelectDifferentCube");
	}

	public static void BI_AccessDepot()
	{
		GameAnalyticsHelper.TrackEvent("AccessDepot");
		GameAnalyticsHelper.TrackEvent("Funnel01", "100_AccessDepot");
	}

	public static void BI_AccessControlsScreen()
	{
		GameAnalyticsHelper.TrackEvent("AccessControlsScreen");
		GameAnalyticsHelper.TrackEvent("Funnel01", "140_AccessControlsScreen");
	}

	public static void BI_AccessEnterCodeScreen()
	{
		GameAnalyticsHelper.TrackEvent("AccessEnterCodeScreen");
	}

	public static void BI_AccessTopBar()
	{
		GameAnalyticsHelper.TrackEvent("AccessTopBar");
		GameAnalyticsHelper.TrackEvent("Funnel01", "150_AccessTopBar");
	}

	public static void BI_PurchaseCube()
	{
		GameAnalyticsHelper.TrackEvent("Funnel01", "105_PurchaseCube");
	}

	public static void BI_AccessGalaxyCashShop()
	{
		GameAnalyticsHelper.TrackEvent("AccessGalaxyCashShop");
		GameAnalyticsHelper.TrackEvent("Funnel01", "130_AccessGalaxyCashShop");
	}

	public static void BI_RPPickup(uint numRPPoints)
	{
		// Sends the picked-up amount under the SC currency category, with the uint cast to int for
		// the value argument.
		GameAnalyticsHelper.TrackEvent("EarnCurrency", "SC", (int)numRPPoints);
		GameAnalyticsHelper.TrackEvent("Funnel01", "090_CollectRP");
	}

	public static void BI_BaseCaptureAward(uint rpAward)
	{
		GameAnalyticsHelper.TrackEvent("BaseCaptureAward", (int)rpAward);
	}

	public static void BI_LevelUp(int level)
	{
		GameAnalyticsHelper.TrackLevelUp(level);
		GameAnalyticsHelper.TrackEvent("Funnel01", "110_LevelUP");
		// D3 zero-pads the level to three digits, so level 7 is sent as 007 and level 123 as 123.
		GameAnalyticsHelper.TrackEvent("LevelUp", level.ToString("D3"));
	}

	/// <summary>
	/// Sends one event per level in the half-open range from startLevel up to but not including
	/// endLevel: 2 and 5 give 002, 003 and 004. If endLevel is not above startLevel, nothing is
	/// sent.
	/// </summary>
	public static void BI_LevelUsedInGame(uint startLevel, uint endLevel)
	{
		for (uint num = startLevel; num < endLevel; num++)
		{
			GameAnalyticsHelper.TrackEvent("EnteringBattleLevel", num.ToString("D3"));
		}
	}

	/// <summary>
	/// Same half-open loop over tiers: 1 and 3 give 001 and 002.
	/// </summary>
	public static void BI_TierUsedInGame(uint startTier, uint endTier)
	{
		for (uint num = startTier; num < endTier; num++)
		{
			GameAnalyticsHelper.TrackEvent("EnteringBattleTier", num.ToString("D3"));
		}
	}

	public static void BI_AccessTechTree()
	{
		GameAnalyticsHelper.TrackEvent("AccessTechTree");
		GameAnalyticsHelper.TrackEvent("Funnel01", "120_AccessTechTree");
	}

	public static void BI_EarnTechPointStartLevel(uint points, uint tier, bool premium)
	{
		// A premium value of true maps to Premium and false maps to Standard. The tech-point and
		// RP award methods below share this pattern and differ only in the source string, such as
		// StartLevel, Kill or Win.
		string eventID = ((!premium) ? "Standard" : "Premium");
		GameAnalyticsHelper.TrackEvent("EarnTechPoints", "StartLevel", eventID, tier.ToString(), (int)points);
		GameAnalyticsHelper.TrackEvent("Funnel01", "097_EarnTechPoint");
	}

	public static void BI_EarnTechPointKill(uint points, uint tier, bool premium)
	{
		string eventID = ((!premium) ? "Standard" : "Premium");
		GameAnalyticsHelper.TrackEvent("EarnTechPoints", "Kill", eventID, tier.ToString(), (int)points);
		GameAnalyticsHelper.TrackEvent("Funnel01", "097_EarnTechPoint");
	}

	public static void BI_EarnTechPointWin(uint points, uint tier, bool premium)
	{
		string eventID = ((!premium) ? "Standard" : "Premium");
		GameAnalyticsHelper.TrackEvent("EarnTechPoints", "Win", eventID, tier.ToString(), (int)points);
		GameAnalyticsHelper.TrackEvent("Funnel01", "097_EarnTechPoint");
	}

	public static void BI_AwardRPDamage(uint rp, uint tier, bool premium)
	{
		string eventID = ((!premium) ? "Standard" : "Premium");
		GameAnalyticsHelper.TrackEvent("EarnRP", "Damage", eventID, tier.ToString(), (int)rp);
	}

	public static void BI_AwardTotalBonus(uint rp, uint tier, bool premium)
	{
		string eventID = ((!premium) ? "Standard" : "Premium");
		GameAnalyticsHelper.TrackEvent("EarnRP", "TotalBonus", eventID, tier.ToString(), (int)rp);
	}

	public static void BI_AwardRPCapture(uint rp, uint tier, bool premium)
	{
		string eventID = ((!premium) ? "Standard" : "Premium");
		GameAnalyticsHelper.TrackEvent("EarnRP", "Capture", eventID, tier.ToString(), (int)rp);
	}

	public static void BI_AwardRPKill(uint rp, uint tier, bool premium)
	{
		string eventID = ((!premium) ? "Standard" : "Premium");
		GameAnalyticsHelper.TrackEvent("EarnRP", "Kill", eventID, tier.ToString(), (int)rp);
	}

	public static void BI_AwardRPWin(uint rp, uint tier, bool premium)
	{
		string eventID = ((!premium) ? "Standard" : "Premium");
		GameAnalyticsHelper.TrackEvent("EarnRP", "Win", eventID, tier.ToString(), (int)rp);
	}

	public static void BI_AwardRPLose(uint rp, uint tier, bool premium)
	{
		string eventID = ((!premium) ? "Standard" : "Premium");
		GameAnalyticsHelper.TrackEvent("EarnRP", "Lose", eventID, tier.ToString(), (int)rp);
	}

	/// <summary>
	/// The repair cost carries no premium split, only the tier and the amount.
	/// </summary>
	public static void BI_RemoveRPRepair(uint rp, uint tier)
	{
		GameAnalyticsHelper.TrackEvent("LoseRP", "Repair", tier.ToString(), (int)rp);
	}

	public static void BI_DailyBonusAwarded(uint award)
	{
		GameAnalyticsHelper.TrackEvent("DailyPlayBonus", (int)award);
	}

	public static void BI_RepairTimeSkipped(uint repairTime)
	{
		GameAnalyticsHelper.TrackEvent("RepairCost", "TimeSkipped", (int)repairTime);
	}

	public static void BI_KillChain(uint chainBonus)
	{
		GameAnalyticsHelper.TrackEvent("KillChain", (int)chainBonus);
	}

	public static void BI_WinBonus(uint winBonus)
	{
		GameAnalyticsHelper.TrackEvent("WinBonus", (int)winBonus);
	}

	public static void BI_SellCubes(uint rpAmount)
	{
		GameAnalyticsHelper.TrackEvent("SoldCubes", (int)rpAmount);
	}

	public static void BI_PlayerRobotSize(int cubeCount, bool multiplayer)
	{
		// The flag only selects the category string; the cube count is passed through unchanged.
		if (multiplayer)
		{
			GameAnalyticsHelper.TrackEvent("PlayerRobotSize", "Multiplayer", cubeCount);
		}
		else
		{
			GameAnalyticsHelper.TrackEvent("PlayerRobotSize", "SinglePlayer", cubeCount);
		}
	}

	public static void BI_InGame(bool multiplayer)
	{
		if (multiplayer)
		{
			GameAnalyticsHelper.TrackEvent("Funnel01", "036_MultiPlayer");
		}
		else
		{
			GameAnalyticsHelper.TrackEvent("Funnel01", "034_SinglePlayer");
		}
	}

	public static void BI_MultiplayerQueueSize(int queueSize)
	{
		GameAnalyticsHelper.TrackEvent("MultiplayerQueueSize", queueSize);
	}

	public static void BI_MultiplayerPlayerCount(int playerCount)
	{
		GameAnalyticsHelper.TrackEvent("MultiplayerPlayerCount", playerCount);
	}

	public static void BI_StartGameMode(string gameMode)
	{
		GameAnalyticsHelper.TrackEvent("StartGameMode", gameMode);
	}

	/// <summary>
	/// Sends only the mode name as the event id; no time value is passed.
	/// </summary>
	public static void BI_AddToPlayTime(string gameMode)
	{
		GameAnalyticsHelper.TrackEvent("PlayTimePerGameMode", gameMode);
	}

	public static void BI_EnterGarage()
	{
		GameAnalyticsHelper.TrackEvent("AccessGarage");
		GameAnalyticsHelper.TrackEvent("Funnel01", "130_AccessGarage");
	}

	/// <summary>
	/// Hard-currency goods are recorded as two calls, a quantity of one and then the cost, both
	/// keyed by the same item name.
	/// </summary>
	public static void BI_PurchaseGarageSlot(uint cost)
	{
		GameAnalyticsHelper.TrackVirtualGoodsHCPurchaseQuantity("GarageSlot", 1u);
		GameAnalyticsHelper.TrackVirtualGoodsHCPurchaseCost("GarageSlot", cost);
	}

	/// <summary>
	/// Unlike the garage slot, the quantity here is the caller's value instead of 1.
	/// </summary>
	public static void BI_PurchaseUberTP(uint cost, uint quantity)
	{
		GameAnalyticsHelper.TrackVirtualGoodsHCPurchaseQuantity("UberTP", quantity);
		GameAnalyticsHelper.TrackVirtualGoodsHCPurchaseCost("UberTP", cost);
	}

	public static void BI_ReportNumGaragesUsed(int numUsed)
	{
		GameAnalyticsHelper.TrackEvent("NumGaragesUsed", numUsed);
	}

	public static void BI_TrackFrameRate(float fps, string level)
	{
		// Only frame rates from 0 to 59 inclusive are bucketed; any other value returns without
		// sending.
		if (!(fps < 0f) && !(fps > 59f))
		{
			// Buckets the rate into bands 10 wide. For 34.5, floor gives 3 and ceiling gives 4, so
			// the band is 30 - 40. A whole multiple such as 40 gives 4 and 4, and the bump below
			// turns that into 40 - 50. A rate of 0 becomes 0 - 10, and 59 becomes 50 - 60.
			int num = UnityEngine.Mathf.FloorToInt(fps / 10f);
			int num2 = UnityEngine.Mathf.CeilToInt(fps / 10f);
			if (num2 == num)
			{
				num2++;
			}
			string text = (num * 10).ToString() + " - " + (num2 * 10).ToString();
			// The mode comes from WorldSwitching at the time of the call, not from a parameter.
			if (WorldSwitching.IsMultiplayer())
			{
				GameAnalyticsHelper.TrackEvent("FPS", "MP", level, text);
			}
			else
			{
				GameAnalyticsHelper.TrackEvent("FPS", "SP", level, text);
			}
		}
	}

	public static void BI_FriendSendInvite()
	{
		GameAnalyticsHelper.TrackEvent("Friend", "Gain", "SendInvite");
	}

	public static void BI_FriendAcceptInvite()
	{
		GameAnalyticsHelper.TrackEvent("Friend", "Gain", "AcceptInvite");
	}

	public static void BI_FriendDeclineInvite()
	{
		GameAnalyticsHelper.TrackEvent("Friend", "Lose", "DeclineInvite");
	}

	public static void BI_FriendRemove()
	{
		GameAnalyticsHelper.TrackEvent("Friend", "Lose", "Remove");
	}

	public static void BI_WeaponUsed(string weapon, uint tier)
	{
		// Each call counts one use of the weapon, grouped under its tier.
		GameAnalyticsHelper.TrackEvent("WeaponUsed", tier.ToString(), weapon, 1);
	}

	public static void BI_PurchasePremiumPack(uint number, uint cost)
	{
		// The item name has the pack number appended, so pack 3 is recorded as PremiumPack3. The
		// purchase then also sends the PremiumMember event.
		GameAnalyticsHelper.TrackVirtualGoodsHCPurchaseQuantity("PremiumPack" + number, 1u);
		GameAnalyticsHelper.TrackVirtualGoodsHCPurchaseCost("PremiumPack" + number, cost);
		BI_HasPremium();
	}

	public static void BI_HasPremium()
	{
		GameAnalyticsHelper.TrackEvent("PremiumMember");
	}

	public static void BI_PurchaseCubeSC(string cubeName, uint amountOfCubes)
	{
		GameAnalyticsHelper.TrackCubePurchase(cubeName, amountOfCubes, "SC");
	}

	/// <summary>
	/// The HC path records the cube purchase plus the virtual-goods quantity and cost. The SC
	/// overload above records only the cube purchase.
	/// </summary>
	public static void BI_PurchaseCubeHC(string cubeName, uint amountOfCubes, uint HCSpent)
	{
		GameAnalyticsHelper.TrackCubePurchase(cubeName, amountOfCubes, "HC");
		GameAnalyticsHelper.TrackVirtualGoodsHCPurchaseQuantity(cubeName, amountOfCubes);
		GameAnalyticsHelper.TrackVirtualGoodsHCPurchaseCost(cubeName, HCSpent);
	}

	public static void BI_PurchaseRobot(string name, uint HCSpent)
	{
		GameAnalyticsHelper.TrackVirtualGoodsHCPurchaseQuantity("RobotShop_" + name, 1u);
		GameAnalyticsHelper.TrackVirtualGoodsHCPurchaseCost("RobotShop_" + name, HCSpent);
	}

	public static void BI_PurchaseVirtualCurrency(uint numCoins, float revenueInDollars)
	{
		GameAnalyticsHelper.TrackVirtualCurrencyPurchase(numCoins, revenueInDollars);
	}

	/// <summary>
	/// When no revenue is given, the dollar value is estimated from the coin count by
	/// AmountToDollars.
	/// </summary>
	public static void BI_PurchaseVirtualCurrency(uint numCoins)
	{
		GameAnalyticsHelper.TrackVirtualCurrencyPurchase(numCoins, AmountToDollars(numCoins));
	}

	/// <summary>
	/// Interpolates linearly between these price points: 4500 maps to 4.95, 10000 to 9.95, 25000 to
	/// 19.95, 65000 to 39.95 and 150000 to 79.95. Below the first point and above the last, the
	/// price scales in proportion to the nearest point, and the pieces meet at each boundary. For
	/// 45000, (45000 - 25000) / 40000 = 0.5, so the price is 19.95 + 20 * 0.5 = 29.95. An amount of
	/// zero gives 0.
	/// </summary>
	private static float AmountToDollars(uint amountToBuy)
	{
		if (amountToBuy >= 150000)
		{
			// Above the top point the rate stays that of 150000, so 300000 gives 159.9.
			return amountToBuy / 150000f * 79.95f;
		}
		if (amountToBuy >= 65000)
		{
			// 85000 is the width of the band from 65000 to 150000, so the fraction runs from 0 to
			// 1 across the band.
			float num = (amountToBuy - 65000f) / 85000f;
			return 39.95f + (79.95f - 39.95f) * num;
		}
		if (amountToBuy >= 25000)
		{
			float num2 = (amountToBuy - 25000f) / 40000f;
			return 19.95f + 20f * num2;
		}
		if (amountToBuy >= 10000)
		{
			float num3 = (amountToBuy - 10000f) / 15000f;
			return 9.95f + (19.95f - 9.95f) * num3;
		}
		if (amountToBuy >= 4500)
		{
			float num4 = (amountToBuy - 4500f) / 5500f;
			return 4.95f + 5f * num4;
		}
		// Below 4500 the price is proportional, so 2250 gives 2.475.
		return amountToBuy / 4500f * 4.95f;
	}

	public static void BI_CubeUnlock(string cubeID, int amount)
	{
		GameAnalyticsHelper.TrackEvent("CubeUnlock", cubeID, amount);
	}

	public static void BI_ChatEvent(string chatRoom, string language)
	{
		GameAnalyticsHelper.TrackEvent("ChatEnterred", chatRoom, language);
	}

	public static void BI_JoinedPlatoon()
	{
		GameAnalyticsHelper.TrackEvent("JoinedPlatoon");
	}

	public static void BI_PlatoonEnterredGame(int platoonSize)
	{
		GameAnalyticsHelper.TrackEvent("PlatoonEnterredGame", platoonSize);
	}

	public static void BI_EnteredMultiplayer(bool isInPlatoon)
	{
		// The platoon flag is sent as 1 or 0.
		GameAnalyticsHelper.TrackEvent("EnteredMultiplayer", isInPlatoon ? 1 : 0);
	}

	public static void BI_UpdateFriendCount(int friends)
	{
		GameAnalyticsHelper.TrackEvent("FriendCount", friends);
	}

	public static void BI_LastCommit()
	{
	}
}
