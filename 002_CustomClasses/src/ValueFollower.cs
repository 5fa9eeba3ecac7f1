/*
 * Moves a value toward a target with a proportional gain and a speed cap. It keeps the last speed
 * between calls. Each Update returns the next value and whether the step counts as settled, and
 * Reset zeroes the stored speed.
 */
using System;
using UnityEngine;

internal sealed class ValueFollower
{
    float _kp;
    float _maxSpeed;
    float _speed;
    public ValueFollower(float kp, float maxSpeed)
    {
        _kp = kp;
        _maxSpeed = maxSpeed;
    }

    public void SetMaxSpeed(float maxSpeed)
    {
        _maxSpeed = maxSpeed;
    }

    public void Reset()
    {
        _speed = 0f;
    }

    public bool Update(float dt, float currentValue, float desiredValue, out float updatedValue)
    {
        bool isMakingProgress = false;

        var currentDiff = currentValue - desiredValue;
        // The gain is capped at 1/dt so one step cannot overshoot: with kp 20 and dt 0.1 the gain
        // is 10, and a difference of 2 requests speed -20, which lands exactly on the target.
        var gainLimit = Math.Min(1f/dt, _kp);
        var requestedSpeed = -currentDiff * gainLimit;

        if(Math.Abs(requestedSpeed)>_maxSpeed)
        {
            // Over the cap, the target speed becomes maxSpeed with its sign kept. The speed then
            // moves from the previous one toward it by the same gain, and a gain of 1/dt reaches
            // it in one step.
            requestedSpeed = _maxSpeed * Math.Abs(requestedSpeed)/requestedSpeed;
            var requestedAcceleration = -(_speed - requestedSpeed) * gainLimit;
            requestedSpeed = requestedAcceleration*dt + _speed;
        }
        else
        {
            //if we are getting closer to the target but we don't reach it, consider it a completed action
            if(Math.Abs(requestedSpeed) < 0.25 * _maxSpeed && (Mathf.Abs(requestedSpeed - _speed) / dt ) < 0.18f)
            {
                isMakingProgress = true;
            }
        } 

        updatedValue = currentValue + requestedSpeed * dt;

        _speed = requestedSpeed;

        return isMakingProgress;
    }
}
