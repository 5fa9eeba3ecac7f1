/*
 * A timer component: set its time in seconds, and switch it on or off.
 */
using Framework.ES;

namespace Simulation
{
    interface IGameTimer : IComponent
    {
        void SetTime(float seconds);

        void SetTimerActive(bool value);
    }
}
