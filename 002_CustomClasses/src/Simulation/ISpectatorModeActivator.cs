/*
 * Adds and removes callbacks that take an int and a bool. Unregister must be given the same
 * delegate that was registered.
 */
using System;

namespace Simulation
{
    interface ISpectatorModeActivator
    {
        void Register(Action<int, bool> onActivate);
        void Unregister(Action<int, bool> onActivate);
    }
}
