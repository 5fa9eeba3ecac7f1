/*
 * Picks random wander targets for a transform. The constructor picks the first one. Update counts
 * down a timer and picks a new target when the timer runs out or the root comes within the target
 * radius on the horizontal plane. ToTargetDirection and ReflectPosition work from the current
 * target relative to the root.
 */
using UnityEngine;

internal sealed class WanderBehaviour
{
    public Vector3 targetPosition { get; private set; }

    Transform _root = null;
    float _targetTimer;
    float _timeToGetToPos = 10f;
    float _targetDistance = 50f;
    float _targetRadius = 4f;
    
    public WanderBehaviour(Transform root, float timeToGetToPos, float targetDistance, float targetRadius)
    {
        _root = root;
        _timeToGetToPos = timeToGetToPos;
        _targetDistance = targetDistance;
        _targetRadius = targetRadius;

        RefreshTargetPosition();
    }

    public Vector3 ToTargetDirection()
    {
        Vector3 toTarget = (targetPosition - _root.position).normalized;
        return toTarget;
    }

    public void ReflectPosition()
    {
        Vector3 toTarget = (targetPosition - _root.position);
        // Mirrors the offset across the plane whose normal is the root's forward, so a target
        // ahead becomes one the same distance behind.
        Vector3 reflectToTarget = Vector3.Reflect(toTarget, _root.forward);
        targetPosition = _root.position + reflectToTarget;
    }

    public void DrawGizmos()
    {
        Gizmos.DrawSphere(targetPosition, _targetRadius);
    }

    public void Update(float deltaTime)
    {
        Vector3 toTarget = targetPosition - _root.position;
        // Height is dropped so arrival is judged by horizontal distance against the radius.
        toTarget.y = 0f;

        _targetTimer -= deltaTime;
        if (_targetTimer <= 0f || (toTarget.sqrMagnitude <= _targetRadius * _targetRadius))
        {
            RefreshTargetPosition();
        }
    }

    void RefreshTargetPosition()
    {
        // A random length along z turned by a random rotation puts the target within
        // _targetDistance of the world origin; the timer restarts at _timeToGetToPos.
        Vector3 position = new Vector3(0, 0, Random.Range(0, _targetDistance));
        Quaternion rot = Random.rotation;
        targetPosition = position = rot * position;
        _targetTimer = _timeToGetToPos;
    }
}
