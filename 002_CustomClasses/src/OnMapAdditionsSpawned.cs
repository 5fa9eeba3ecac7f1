/// <summary>
/// Callback that receives the level name once map additions have spawned.
/// </summary>
internal delegate void OnMapAdditionsSpawned(string levelName);
