using System.Collections.Generic;
using System.IO;
using CustomClasses.ReplaySystem;
using CustomClasses.Simulation;
using Svelto.IoC;
using UnityEngine;

/// <summary>
/// Takes the motion of other players' machines as the server relays it: each sample goes into the
/// history of the player's active machine, which the remote machine updaters play back, and into
/// the replay while one is recorded. Samples older than the last one taken from a player are
/// dropped.
/// </summary>
internal sealed class MachineSyncClient : IMachineSyncClient
{
    [Inject] internal RemoteClientHistoryClient remoteClientHistory { private get; set; }
    [Inject] internal MachinesContainer machinesContainer { private get; set; }
    [Inject] internal IReplayRecorder replayRecorder { private get; set; }

    readonly Dictionary<int, ushort> _lastSequence = new Dictionary<int, ushort>();

    /// <summary>
    /// The stream holds the player id, then the sample's fields in Serialise order.
    /// </summary>
    public void ReceiveData(BitStream stream)
    {
        int playerId = 0;
        short sequence = 0;
        var state = new MachineMotionDependency.RBState();
        Vector3 centerOfMass = Vector3.zero;
        Vector3 targetPoint = Vector3.zero;
        float time = 0f;

        stream.Serialize(ref playerId);
        stream.Serialize(ref sequence);
        stream.Serialize(ref state.position);
        stream.Serialize(ref state.rotation);
        stream.Serialize(ref state.velocity);
        stream.Serialize(ref state.angularVelocity);
        stream.Serialize(ref centerOfMass);
        stream.Serialize(ref targetPoint);
        stream.Serialize(ref time);

        Receive(playerId, new MachineMotionDependency(state, centerOfMass, targetPoint, time, (ushort)sequence));
    }

    /// <summary>
    /// The data is the player id as one byte followed by a serialised MachineMotionDependency.
    /// </summary>
    public void ReceiveIndividualMachineDataFromServer(byte[] data)
    {
        using (var reader = new BinaryReader(new MemoryStream(data)))
        {
            int playerId = reader.ReadByte();
            Receive(playerId, new MachineMotionDependency(reader));
        }
    }

    public void PushDataToHistory(int playerId, MachineMotionDependency motion)
    {
        int machineId = machinesContainer.GetActiveMachineId(TargetType.Player, playerId);
        var history = remoteClientHistory.GetMachineHistory(playerId, machineId);

        if (history != null)
            history.Flush(new PlayerMachineMotionHistoryFrame(null, motion));
    }

    void Receive(int playerId, MachineMotionDependency motion)
    {
        ushort last;
        // Sequence numbers wrap, so a sample counts as newer when it is less than half the range
        // ahead of the last one.
        if (_lastSequence.TryGetValue(playerId, out last) && (short)(motion.sequence - last) <= 0)
            return;

        _lastSequence[playerId] = motion.sequence;

        PushDataToHistory(playerId, motion);

        if (replayRecorder.IsRecording)
            replayRecorder.RecordRemotePlayerMotion(playerId, motion);
    }
}
