/// <summary>
/// Registers spawn point arrays per group id and returns the next free point for a group, taking a
/// megabot flag.
/// </summary>
internal interface ISpawnPointManager
{
    void AddSpawningPointList(int groupId, SpawningPoint[] spawnPoints);
    SpawningPoint GetNextFreeSpawnPoint(int groupId, bool megabot);
}
