/*
 * Writes a player robot's name into a label for single player. The coroutine waits, one frame per
 * check, until the board is registered as a player machine, then resolves the player and machine
 * ids and looks up the robot name. It neither filters the name nor checks teams.
 */
using System.Collections;
using UnityEngine;
using Services.Local;
using Svelto.IoC;

class RobotNameWriterPresenterSinglePlayer : IRobotNameWriterPresenter
{
    [Inject(true)]
    internal MachineRootContainer machineRootContainer
    {
        private get; set;
    }

    [Inject(true)]
    internal PlayerNamesContainer playerNamesContainer
    {
        private get; set;
    }

    public IEnumerator GetRobotNameFromBoard(GameObject board, UILabel label)
    {
        while (!machineRootContainer.IsMachineRegistered(TargetType.Player, board))
        {
            yield return null;
        }

        int playerId = machineRootContainer.GetPlayerFromRoot(TargetType.Player, board);
        int machineId = machineRootContainer.GetMachineIdFromRoot(TargetType.Player, board);

        string playerName = playerNamesContainer.GetPlayerName(playerId);
        // The chained assignment writes the label and also stores the name in a local.
        string robotName = label.text = LobbyClientUnity.GetPlayerRobotName(playerName, machineId);
    }
}
