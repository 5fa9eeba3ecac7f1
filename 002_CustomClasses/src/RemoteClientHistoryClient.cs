/*
 * Keeps history buffers for remote players: each player has an array of machine-motion buffers,
 * one slot per machine, and a single input buffer. AddMachine creates a player's entries on first
 * use and flushes a motion frame built from rigidbody data into that machine's buffer.
 * RemoveMachine drops both entries for a player, and the getters return null for players with no
 * entry.
 */
using System.Collections.Generic;
using CustomClasses.Simulation;

internal sealed class RemoteClientHistoryClient
{
    public Dictionary<int, PlayerHistoryBuffer<PlayerMachineMotionHistoryFrame>[]> machineHistory =
        new Dictionary<int, PlayerHistoryBuffer<PlayerMachineMotionHistoryFrame>[]>();

    public Dictionary<int, PlayerHistoryBuffer<PlayerInputHistoryFrame>> inputHistory =
        new Dictionary<int, PlayerHistoryBuffer<PlayerInputHistoryFrame>>();

    public void AddMachine(int player, int machine, List<RBEntity> rbData)
    {
        if (!machineHistory.ContainsKey(player))
        {
            // The array is sized once, from the player's machine count at the first AddMachine
            // call; a later machine index outside that count throws at the lookup below.
            PlayerHistoryBuffer<PlayerMachineMotionHistoryFrame>[] playerHistory =
                new PlayerHistoryBuffer<PlayerMachineMotionHistoryFrame>[
                    MachinesContainer.GetMachineCount(TargetType.Player, player)];
            machineHistory.Add(player, playerHistory);
        }

        PlayerHistoryBuffer<PlayerMachineMotionHistoryFrame> machineHistoryBuffer = machineHistory[player][machine];
        // Slots start out null, so the first AddMachine for a machine creates its buffer,
        // constructed with 20, before flushing the frame.
        if (machineHistoryBuffer == null)
        {
            PlayerHistoryBuffer<PlayerMachineMotionHistoryFrame>
                newMachineHistoryBuffer = new PlayerHistoryBuffer<PlayerMachineMotionHistoryFrame>(20);
            newMachineHistoryBuffer.Flush(new PlayerMachineMotionHistoryFrame(rbData, null));
            machineHistory[player][machine] = newMachineHistoryBuffer;
        }
        else
        {
            machineHistory[player][machine]
                .Flush(new PlayerMachineMotionHistoryFrame(rbData, null));
        }

        // The input buffer is only created here, once per player; nothing is written to it in this
        // method.
        if (!inputHistory.ContainsKey(player))
            inputHistory.Add(player, new PlayerHistoryBuffer<PlayerInputHistoryFrame>(20));
    }

    public void RemoveMachine(int player)
    {
        if (machineHistory.ContainsKey(player))
            machineHistory.Remove(player);
        if (inputHistory.ContainsKey(player))
            inputHistory.Remove(player);
    }

    /// <summary>
    /// Returns null for an unknown player, and also for a known player whose machine slot was never
    /// filled.
    /// </summary>
    public PlayerHistoryBuffer<PlayerMachineMotionHistoryFrame> GetMachineHistory(int player, int machine)
    {
        if (machineHistory.ContainsKey(player))
            return machineHistory[player][machine];
        return null;
    }

    public PlayerHistoryBuffer<PlayerInputHistoryFrame> GetInputHistory(int player)
    {
        if (inputHistory.ContainsKey(player))
            return inputHistory[player];
        return null;
    }
}
