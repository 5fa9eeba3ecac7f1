using Svelto.IoC;
using UnityEngine;

/// <summary>
/// Tints this object in team colours once, when the local player's machine registers.
/// </summary>
public class TeamColoredObject : MonoBehaviour, IInitialize
{
    public int teamId;
    //if the object has to be changed colour. I.e. the editor plane
    
    [Inject(true)]
    PlayerTeamsContainer teamsContainer { get; set; }

    [Inject(true)]
    PlayerMachineBuiltListener playerMachineBuilt { get; set; }

    public void OnDependenciesInjected()
    {
        playerMachineBuilt.OnPlayerRegisterred += OnPlayerMachineRegistered;
    }

    private void OnPlayerMachineRegistered(int playerId)
    {
        // Only the local player's own registration matters; events for other players are ignored.
        if (!teamsContainer.IsMe(playerId, TargetType.Player))
        {
            return;
        }

        // The first argument is true when teamId is not the local player's team.
        TeamColourUtility.SetRobotTeamColors(!teamsContainer.IsMyTeam(teamId), this.gameObject, teamId, true, true, false);

        // Unsubscribes after the first colouring, so later registrations never recolour it.
        playerMachineBuilt.OnPlayerRegisterred -= OnPlayerMachineRegistered;
    }
}
