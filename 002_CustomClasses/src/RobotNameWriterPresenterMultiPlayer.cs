/*
 * Writes a player robot's name into a label for multiplayer. The coroutine waits, one frame per
 * check, until the board is registered as a player machine and the profanity filter is ready. It
 * then resolves the player and machine ids from the board and looks up the robot name under that
 * player's name. It filters the name unless it belongs to the local player.
 */
using Services.Local;
using Svelto.IoC;
using System.Collections;
using UnityEngine;

class RobotNameWriterPresenterMultiPlayer : IRobotNameWriterPresenter
{
    [Inject(true)]
    internal MachineRootContainer machineRootContainer
    {
        private get; set;
    }

    [Inject(true)]
    internal PlayerTeamsContainer playerTeamsContainer
    {
        private get; set;
    }

    [Inject(true)]
    internal PlayerNamesContainer playerNamesContainer
    {
        private get; set;
    }

    [Inject(true)]
    internal ProfanityFilter filter
    {
        private get; set;
    }

    public IEnumerator GetRobotNameFromBoard(GameObject board, UILabel label)
    {
        // There is no timeout, so the coroutine keeps yielding until registration happens.
        while (!machineRootContainer.IsMachineRegistered(TargetType.Player, board))
        {
            yield return null;
        }

        while (!filter.IsReady())
        {
            yield return null;
        }

        int playerId = machineRootContainer.GetPlayerFromRoot(TargetType.Player, board);
        int machineId = machineRootContainer.GetMachineIdFromRoot(TargetType.Player, board);

        string playerName = playerNamesContainer.GetPlayerName(playerId);
        string robotName = LobbyClientUnity.GetPlayerRobotName(playerName, machineId);

        // The local player's own robot name is shown unfiltered; every other player's name goes
        // through the filter.
        if (!playerTeamsContainer.IsMe(playerId, TargetType.Player))
        {
            robotName = filter.FilterString(robotName);
        }

        label.text = robotName;
    }
}
