/*
 * Turns a received domination message into a state-change event, where owner 255 means inactive
 * with team -1 and any other owner means active for that team, then logs the owner.
 */
using System;

namespace CustomClasses
{
    internal class DominationManager
    {
        public event DominationStateChange onDominationStateChanged;

        public void OnNetworkMessage(PlayerIdDependency dominatingTeamDependency)
        {
            if (dominatingTeamDependency.owner == 255)
                onDominationStateChanged?.Invoke(DominationState.Inactive, -1);
            else
                onDominationStateChanged?.Invoke(DominationState.Active, dominatingTeamDependency.owner);
            Utility.Console.Log($"Domination state received for team: {dominatingTeamDependency.owner}");
        }
    }
}
