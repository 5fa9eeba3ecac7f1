/*
 * A start-up GUI flow that signals completion and takes a callback for connecting to the game
 * server.
 */
using System;

namespace Simulation
{
    internal interface IInitialSimulationGUIFlow
    {
        event Action OnGuiFlowComplete;
        void SetConnectToGameServer(Action callback);
    }
}
