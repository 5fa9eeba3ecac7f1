/*
 * Pauses by setting the global time scale to zero and resumes by setting it back to one, but only
 * in single-player; elsewhere these calls do nothing.
 */
namespace Simulation
{
    using UnityEngine;

    internal sealed class PauseManagerSP : IPauseManager
    {
        public void Pause(bool pause)
        {
            if (WorldSwitching.IsSingleplayer())
            {
                if (pause)
                {
                    Time.timeScale = 0f;
                }
                else
                {
                    Time.timeScale = 1f;
                }
            }
        }
    }
}
