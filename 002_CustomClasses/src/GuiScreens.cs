/// <summary>
/// GUI screen identifiers numbered 0 to 26. None sits at 12 rather than first, so the default value
/// is CubeSelector, not None.
/// </summary>
public enum GuiScreens : int
{
    CubeSelector = 0,
    CubeDepot = 1,
    TechTree = 2,
    PauseMenu = 3,
    SettingsScreen = 4,
    Garage = 5,
    GalaxyCash = 6,
    ControlsScreen = 7,
    BuyPremium = 8,
    TopBar = 9,
    EnterPlanetDialogue = 10,
    BattleCountdown = 11,
    None = 12,
    AutoRepairDialogue = 13,
    DailyPlayBonus = 14,
    LevelRewards = 15,
    PracticeMode = 16,
    Social = 17,
    Chat = 18,
    Info = 19,
    RobotShop = 20,
    LastBattleScore = 21,
    EnterCodeScreen = 22,
    BattleScoreScreen = 23,
    DummyScreen = 24,
    MissingCubesErrorScreen = 25,
    ReplayManagerScreen = 26,
}
