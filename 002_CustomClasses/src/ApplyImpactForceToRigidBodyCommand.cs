using Svelto.Command;
using UnityEngine;

/// <summary>
/// Pushes the hit rigidbody along the shot direction at the hit point.
/// </summary>
internal sealed class ApplyImpactForceToRigidBodyCommand : ICommand
{
    Rigidbody _rigidbody;
    Vector3 _direction;
    float _force;
    Vector3 _hitPosition;

    public ApplyImpactForceToRigidBodyCommand(Rigidbody rigidbody, Vector3 direction, float force, Vector3 hitPosition)
    {
        _rigidbody = rigidbody;
        _direction = direction;
        _force = force;
        _hitPosition = hitPosition;
    }

    public void Execute()
    {
        if (_rigidbody != null)
            _rigidbody.AddForceAtPosition(_direction.normalized * _force, _hitPosition, ForceMode.Impulse);
    }
}
