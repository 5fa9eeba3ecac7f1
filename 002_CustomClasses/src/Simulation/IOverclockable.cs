/*
 * Anything that can level up from the overclocker level data it is given.
 */
namespace Simulation
{
    interface IOverclockable
    {
        void LevelUp(OverclockerLevelData levelData);
    }
}
