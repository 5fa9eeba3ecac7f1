/*
 * Machine updater that stores its owner, history buffer, rigidbody data, raycast and command
 * factory and derives an approximate radius from the cube bounds; its tick, ping and enable
 * members do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CustomClasses
{
    class MachineUpdaterClientCustom : IMachineUpdater
    {
        readonly int _owner;
        private readonly Svelto.Command.ICommandFactory _commandFactory;
        readonly PlayerHistoryBuffer<PlayerMachineMotionHistoryFrame> _machineHistory;
        readonly List<RBEntity> _rbData;
        readonly WeaponRaycast _weaponRaycast;

        readonly float _approxMachineRadius;
        readonly float _currentTime;

        public MachineUpdaterClientCustom(int owner, PlayerHistoryBuffer<PlayerMachineMotionHistoryFrame> machineHistory,
            List<RBEntity> rbData, WeaponRaycast weaponRaycast, IServerTimeClient serverTime,
            Svelto.Command.ICommandFactory commandFactory, Svelto.DataStructures.FasterList<InstantiatedCube> allCubes,
            Vector3 centerOfMass)
        {
            _owner = owner;
            _commandFactory = commandFactory;
            _machineHistory = machineHistory;
            _rbData = rbData;

            _weaponRaycast = weaponRaycast;

            var minMaxPositions = GridScaleUtility.GetMinAndMaxCubePos(allCubes, TargetType.Player);
            // Half the vertical span between lowest and highest cube positions, e.g. y from 0 to 3
            // gives a radius of 1.5.
            _approxMachineRadius = (minMaxPositions[1].y - minMaxPositions[0].y) * 0.5f;

            _currentTime = 0f;

            // Starting position and rotation come from the first rigidbody entry, so rbData must
            // hold at least one element.
            InitializeStartingValues(centerOfMass, _rbData[0].rigidBody.position, _rbData[0].rigidBody.rotation);
        }

        public void InitializeStartingValues(Vector3 centerOfMass, Vector3 startingPosition, Quaternion startingRotation)
        {
        }

        // Only the starting values are built here; the machine is not moved and its time stays put.
        public float GetCurrentTime()
        {
            // Always 0, set once in the constructor.
            return _currentTime;
        }

        public void SetPing(float ping)
        {
        }

        public void FixedTick(float deltaTime)
        {
        }

        public void Tick(float deltaTime)
        {
        }

        public void OnEnable()
        {
        }
    }
}
