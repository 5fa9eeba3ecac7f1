namespace CustomClasses.DamageSimulator
{
    using Svelto.IoC;
    using UnityEngine;

    /// <summary>
    /// This class is used only in DamageSimulator, to stop the player from moving out of the Damage zone.
    /// </summary>
    class PlayerLock : IInitialize, Framework.Tick.ILateTickable
    {
        [Inject(true)] MachineSpawnDispatcher spawnDispatch { get; set; }

        [Inject(true)] PlayerTeamsContainer teamsContainer { get; set; } //for info about team
        [Inject(true)] LivePlayersContainer livePlayerContainer { get; set; } //for confirming things are alive
        [Inject(true)] RigidbodyDataContainer rbContainer { get; set; } //rb of player

        private Vector3 _localPosition;
        private Quaternion _localRotation;
        private Rigidbody _localRigidbody;

        public void OnDependenciesInjected()
        {
            spawnDispatch.onSpawnedIn += OnPlayerSpawnIn;
        }

        /// <summary>
        /// Only the local player's primary machine is captured. Its pose at spawn becomes the pose
        /// it is held to from then on.
        /// </summary>
        private void OnPlayerSpawnIn(SpawnInParamaters data)
        {
            int playerId = teamsContainer.localPlayerId;
            //if local player
            if (data.playerId == playerId)
            {
                if (data.isPrimaryMachine)
                {
                    int playerUid = LookupKey.GetCombinedKeyPlayer(playerId, 0);

                    Rigidbody rigidbody = rbContainer.GetRigidBodyDataLookupKey(playerUid);
                    // Kinematic, so the physics step no longer moves it.
                    rigidbody.isKinematic = true;
                    _localRigidbody = rigidbody;
                    _localPosition = rigidbody.position;
                    _localRotation = rigidbody.rotation;
                }
            }
        }

        /// <summary>
        /// Each late tick puts back the stored pose and the kinematic flag, undoing any movement
        /// made during the frame. Nothing happens before the first local spawn or while the local
        /// player is dead.
        /// </summary>
        public void LateTick(float deltaSec)
        {
            //good enough honest
            if (_localRigidbody != null && livePlayerContainer.IsPlayerAlive(TargetType.Player, teamsContainer.localPlayerId))
            {
                _localRigidbody.isKinematic = true;
                _localRigidbody.position = _localPosition;
                _localRigidbody.rotation = _localRotation;
            }
        }
    }
}
