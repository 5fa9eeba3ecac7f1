/*
 * Server command that relays a spot report to the sender's team. It looks up the sender's team,
 * copies that team's player list, swaps the sender for the owner, and sends RemoteEnemySpotted
 * with the original dependency.
 */
using System.Collections.Generic;
using Simulation;
using Svelto.Command;
using Svelto.IoC;
using UnityEngine;
internal class EnemySpottedServerCommand : ICommand, IInjectableCommand
{
#pragma warning disable 0649
    [Svelto.IoC.Inject(true)]
    public ISpotManager spotManager
    {
        private get;
        set;
    }

    [Svelto.IoC.Inject(true)]
    public INetworkEventManagerServer eventManager
    {
        private get;
        set;
    }

    [Svelto.IoC.Inject(true)]
    public PlayerTeamsContainer playerTeamsContainer
    {
        private get;
        set;
    }
#pragma warning restore 0649

    public ICommand Inject<T>(T dependency)
    {
        pidDependency = dependency as PlayerIdDependency;
        return this;
    }

    public void Execute()
    {
        int teamId = playerTeamsContainer.GetPlayerTeam(TargetType.Player, pidDependency.senderId);
        // Copied into a new list, so removing the sender and adding the owner leave the source
        // collection untouched.
        List<int> teamOfPidSender = new List<int>(playerTeamsContainer.GetPlayersOnTeam(TargetType.Player, teamId));
        // Example: team [3, 5, 7], sender 5 and owner 9 give recipients [3, 7, 9]; List.Remove
        // drops only the first match.
        teamOfPidSender.Remove(pidDependency.senderId);
        teamOfPidSender.Add(pidDependency.owner);
        eventManager.SendEventToPlayers(NetworkEvents.NetworkEvent.RemoteEnemySpotted, teamOfPidSender.ToArray(), pidDependency);
    }

    private PlayerIdDependency pidDependency;
}
