/// <summary>
/// Callback that receives a player id and that player's last-attacked time.
/// </summary>
internal delegate void OnPlayerAttackedTimesChanged(int playerId, float timeLastAttacked);
