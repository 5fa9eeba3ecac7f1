/*
 * Static fields shared by the lobby requests: submit requests write them, retrieve requests read
 * them.
 */
using System.Collections.Generic;

namespace LobbyServiceLayer
{
    class CacheDTO
    {
        public static uint gameTier = 1;
        public static Dictionary<string, PlayerDataDependency> expectedPlayerList;
        public static byte[] teamBaseModel;
        public static byte[] fusionTowerModel;
    }
}
