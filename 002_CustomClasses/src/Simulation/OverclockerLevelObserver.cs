/*
 * Relays overclock level changes to OnLevelChanged subscribers; its empty default handler allows
 * calls with no subscribers.
 */
using System;

namespace Simulation
{
    class OverclockerLevelObserver
    {
        public Action<int, uint, OverclockerLevelData> OnLevelChanged = (playerId, level, levelData) =>
        {
        };

        public void LevelChanged(int playerId, uint level, OverclockerLevelData levelData)
        {
            OnLevelChanged(playerId, level, levelData);
        }
    }
}
