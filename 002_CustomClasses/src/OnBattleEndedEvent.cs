/// <summary>
/// Callback told whether the battle ended in victory.
/// </summary>
internal delegate void OnBattleEndedEvent(bool isVictory);
