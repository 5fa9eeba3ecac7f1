using System.Collections.Generic;
using Svelto.DataStructures;
using UnityEngine;

/// <summary>
/// Moves a remote machine's rigid bodies along its received history and reports what the main
/// body runs into on the way, so collision effects can play for remote machines too.
/// </summary>
internal sealed class MachineUpdaterClientPhysics : IMachineUpdater
{
    public event RemoteMachineCollisionDelegate OnCollison;

    readonly PlayerHistoryBuffer<PlayerMachineMotionHistoryFrame> _machineHistory;
    readonly List<RBEntity> _rbData;

    float _currentTime;
    int _currentReadState;
    float _currentBlendValue;

    public MachineUpdaterClientPhysics(int owner, PlayerHistoryBuffer<PlayerMachineMotionHistoryFrame> machineHistory,
        List<RBEntity> rbData, WeaponRaycast weaponRaycast, IServerTimeClient serverTime,
        Svelto.Command.ICommandFactory commandFactory, FasterList<InstantiatedCube> allCubes, Vector3 centerOfMass)
    {
        _machineHistory = machineHistory;
        _rbData = rbData;
        _currentTime = serverTime.time;
    }

    public float GetCurrentTime()
    {
        return _currentTime;
    }

    public void SetPing(float ping)
    {
    }

    public void OnEnable()
    {
        _currentBlendValue = 0f;
    }

    public void Tick(float deltaTime)
    {
    }

    public void FixedTick(float deltaTime)
    {
        _currentTime += deltaTime;

        if (_machineHistory == null || _rbData == null)
            return;

        int stateCount = _machineHistory.GetStateCount();
        int writingState = _machineHistory.GetWritingState();
        int nextReadState = (_currentReadState + 1) % stateCount;

        // Playback waits while either frame is the one being written.
        if (nextReadState == writingState || _currentReadState == writingState)
            return;

        PlayerMachineMotionHistoryFrame frame = _machineHistory.GetState(_currentReadState);
        PlayerMachineMotionHistoryFrame nextFrame = _machineHistory.GetState(nextReadState);
        float deltaTimeState = nextFrame.timeStamp - frame.timeStamp;
        float blend = deltaTimeState > 0f ? _currentBlendValue / deltaTimeState : 1f;

        int ind = 0;
        foreach (RBEntity rbEntity in _rbData)
        {
            if (rbEntity.rigidBody == null)
                continue;

            // Frames built from a motion update hold the main body only.
            if (ind >= frame.rbStates.Length || ind >= nextFrame.rbStates.Length)
                break;

            Vector3 position = Vector3.Lerp(frame.rbStates[ind].position, nextFrame.rbStates[ind].position, blend);
            Quaternion rotation = Quaternion.Slerp(frame.rbStates[ind].rotation, nextFrame.rbStates[ind].rotation, blend);

            if (ind == 0)
                CheckCollision(rbEntity.rigidBody.position, position, deltaTime);

            rbEntity.rigidBody.MovePosition(position);
            rbEntity.rigidBody.MoveRotation(rotation);
            ind++;
        }

        _currentBlendValue += deltaTime;

        if (_currentBlendValue >= deltaTimeState)
        {
            _currentBlendValue -= deltaTimeState;
            _currentReadState = nextReadState;
        }
    }

    void CheckCollision(Vector3 from, Vector3 to, float deltaTime)
    {
        Vector3 movement = to - from;
        float distance = movement.magnitude;

        if (OnCollison == null || distance <= 0f || deltaTime <= 0f)
            return;

        RaycastHit hitInfo;
        if (Physics.Raycast(from, movement / distance, out hitInfo, distance))
        {
            Vector3 velocity = movement / deltaTime;
            OnCollison(this, velocity, velocity.normalized, velocity.magnitude, _currentTime, hitInfo);
        }
    }
}
