/*
 * Plays a VO selected by its event name string.
 */
namespace Simulation
{
    interface IVOManager
    {
        void PlayVO(string eventName);
    }
}
