/*
 * Plays back recorded rigidbody poses on the client from a ring buffer of motion frames. Each
 * FixedTick blends every rigidbody between the current read frame and the one after it, then moves
 * the read slot forward once enough time has built up. The reader never uses the slot the writer
 * is filling, so playback pauses instead of reading an unfinished frame.
 */
using System.Collections.Generic;
using UnityEngine;

sealed internal class MachineUpdaterClient : IMachineUpdater
{
    PlayerHistoryBuffer<PlayerMachineMotionHistoryFrame> _machineHistory;

    List<RBEntity> _rbData;

    /// <summary>
    /// The read slot in the history ring, and the time spent so far blending from it toward the
    /// next slot, in the same units as the frame timestamps.
    /// </summary>
    int currentReadState = 0;
    float currentBlendValue = 0f;

    public MachineUpdaterClient(PlayerHistoryBuffer<PlayerMachineMotionHistoryFrame> machineHistory, List<RBEntity> rbData)
    {
        _machineHistory = machineHistory;
        _rbData = rbData;
    }

    public void SetPing(float ping)
    {
        
    }

    public float GetCurrentTime()
    {
        return 0;
    }

    public void OnEnable()
    {
     
    }

    public void FixedTick(float deltaTime)
    {
        if (_machineHistory == null || _rbData == null)
            return;
        
        int stateCount = _machineHistory.GetStateCount();
        int writingState = _machineHistory.GetWritingState();

        // The next slot wraps at the ring size: with 4 slots, reading slot 3 blends toward slot 0.
        int nextReadState = (currentReadState + 1) % stateCount;
        
        // If either slot is the one being written, nothing moves on this tick.
        if (nextReadState == writingState || currentReadState == writingState)
        {
            return;
        }

        PlayerMachineMotionHistoryFrame frame = _machineHistory.GetState(currentReadState);
        PlayerMachineMotionHistoryFrame nextFrame = _machineHistory.GetState(nextReadState);
        float deltaTimeState = nextFrame.timeStamp - frame.timeStamp;
        
        // ind advances only for entries that have a rigidbody, so rbStates is matched to the
        // non-null entries in list order, not to list positions.
        int ind = 0;

        foreach (RBEntity rbEntity in _rbData)
        {
            if (rbEntity.rigidBody == null)
                continue;

            Vector3 position = Vector3.Lerp(frame.rbStates[ind].position, nextFrame.rbStates[ind].position, currentBlendValue / deltaTimeState);
            Quaternion rotation = Quaternion.Slerp(frame.rbStates[ind].rotation, nextFrame.rbStates[ind].rotation, currentBlendValue / deltaTimeState);
            
            rbEntity.rigidBody.MovePosition(position);
            rbEntity.rigidBody.MoveRotation(rotation);
            ind++;
        }

        currentBlendValue += deltaTime;

        // Once the blend time covers the gap between the two frames, the surplus carries over:
        // with a gap of 0.02 and a blend of 0.03, the next slot starts at 0.01.
        if (currentBlendValue >= deltaTimeState && currentReadState + 1 != writingState)
        {
            currentBlendValue -= deltaTimeState;
            currentReadState++;

            if (currentReadState >= _machineHistory.GetStateCount())
            {
                currentReadState = 0;
            }
        }
    }

    public void Tick(float deltaTime)
    {
    }
}
