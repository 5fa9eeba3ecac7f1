/*
 * Switches a remote player's rigidbody between kinematic and simulated. Physics runs for 2.5
 * seconds after any collision, and otherwise only while the local player is registered, alive and
 * within 32 units. FixedUpdate measures the distance and Update applies the result, so Initialize
 * must supply the rigidbody before either runs.
 */
using System;

using UnityEngine;

internal sealed class RemotePlayerPhysicsManager : MonoBehaviour
{
    [Svelto.IoC.Inject(true)]
    public RigidbodyDataContainer rbContainer
    {
        private get;
        set;
    }
    
    [Svelto.IoC.Inject(true)]
    public PlayerTeamsContainer teamsContainer
    {
        private get; 
        set;
    }
    [Svelto.IoC.Inject(true)]
    public LivePlayersContainer livePlayersContainer
    {
        private get; 
        set;
    }

    internal void Initialize(Rigidbody rb)
    {
        _rigidbody = rb;
    }
    
    private void OnCollisionEnter(Collision collision)
    {
        Utility.Console.Log(string.Format("DETECTED A COLLISION WITH LAYER {0} ({1}) (GO: {2})", collision.collider.gameObject.layer, LayerMask.LayerToName(collision.collider.gameObject.layer), collision.collider.gameObject.name));
        _rigidbody.isKinematic = false;
        _rigidbody.useGravity = false;
        // Each new collision restarts the 2.5-second window.
        _collisionEnabledTimer = 2.5f;
    }
    
    private void FixedUpdate()
    {
        // With no registered local id or a dead local player, nothing counts as near.
        if (!teamsContainer.OwnIdIsRegistered() || livePlayersContainer.IsPlayerDead(TargetType.Player, teamsContainer.localPlayerId))
        {
            _nearLocalPlayer = false;
            return;
        }

        var localPlayerRb = rbContainer.GetRigidBodyData(TargetType.Player, teamsContainer.localPlayerId);

        float distance = Vector3.Distance(localPlayerRb.worldCenterOfMass, _rigidbody.worldCenterOfMass);

        // Compares centres of mass, and a distance of exactly 32 counts as near.
        _nearLocalPlayer = distance <= NEAR_PLAYER_THRESHOLD;
    }
    
    private void Update()
    {
        // While the timer runs the near-player rule is skipped; once it reaches zero the body goes
        // kinematic, and the next Update applies the distance rule again.
        if (_collisionEnabledTimer > 0f)
        {
            _collisionEnabledTimer -= TimeC.deltaTime;
            if (_collisionEnabledTimer <= 0f)
            {
                _rigidbody.isKinematic = true;
            }
        }
        else
        {
            if (_nearLocalPlayer)
            {
                Utility.Console.Log("near local player");
            }
            
            _rigidbody.useGravity = false;
            _rigidbody.isKinematic = !_nearLocalPlayer;
        }
    }

    private const float NEAR_PLAYER_THRESHOLD = 32f;
    
    private Rigidbody _rigidbody;

    private float _collisionEnabledTimer;
    
    private bool _nearLocalPlayer;
}
