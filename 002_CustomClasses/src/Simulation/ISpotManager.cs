/*
 * A spotting service that raises events for a spotted enemy id, a float on cooldown, and the end
 * of a spot. It accepts marker and cooldown views and takes remote spot reports.
 */
using System;

namespace Simulation
{
    interface ISpotManager
    {
        event Action<int> EnemySpotted;
        event Action<float> SpotCooldownTriggered;
        event Action<int> SpotEnded;

        void RegisterView(SpottedMarkerView view);
        void RegisterView(SpotCooldownDisplay view);

        void RemoteEnemySpottedReceived(int pid);
    }
}
