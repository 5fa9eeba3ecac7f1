/*
 * A MonoBehaviour that caches a weapon's raycast result. Its target properties all read and write
 * one shared WeaponRaycastInfo, so subclasses and callers see the same values. The base class
 * never needs an update, and its max-range setter does nothing.
 */
using Simulation;
using System;
using UnityEngine;

class WeaponRaycast : MonoBehaviour 
{
    //Use this class to cache our hit target and raycast calculation results.
    public Vector3 targetPoint // this is the position without fake-aim adjustments.
    {
        get
        {
            return hitInfo.targetPoint;
        }
        set 
        {
            hitInfo.targetPoint = value;
        }
    }

    // Use targetPoint instead
    [ObsoleteAttribute("Use targetPoint instead.")]
    public Vector3 aimPoint
    {
        get
        {
            return hitInfo.targetPoint;
        }
        set
        {
            hitInfo.targetPoint = value;
        }
    }

    public int hitTargetId 
    {
        get 
        {
            return hitInfo.hitTargetId;
        }
        set 
        {
            hitInfo.hitTargetId = value;
        }
    }

    public TargetType hitTargetType 
    {
        get 
        {
            return hitInfo.hitTargetType;
        }
        set 
        {
            hitInfo.hitTargetType = value;
        }
    }

    public bool hitSomething 
    {
        get 
        {
            return hitInfo.hitSomething;
        }
        set 
        {
            hitInfo.hitSomething = value;
        }
    }

    public Rigidbody targetRigidbody
    {
        get
        {
            return hitInfo.targetRigidbody;
        }
        set
        {
            hitInfo.targetRigidbody = value;
        }
    }

    /// <summary>
    /// Subclasses override this to ask for updates; the base returns false.
    /// </summary>
    public virtual bool needsUpdate
    {
        get
        {
            return false;
        }
    }
    
    protected float raycastLength = 25.0f;
    internal Action<Vector3, float> OnAimPointUpdated;
    internal WeaponRaycastInfo hitInfo = new WeaponRaycastInfo();

    /// <summary>
    /// Empty in the base class, so it does not change raycastLength.
    /// </summary>
    public virtual void SetMaxRange(float range)
    {
    }

    /// <summary>
    /// With raycastLength at 25, a range of 40 calls SetMaxRange and a range of 20 does nothing.
    /// Only an override that updates raycastLength stops repeat calls.
    /// </summary>
    public void SetMaxRangeIfBelow(float range)
    {
        if (raycastLength < range)
        {
            SetMaxRange(range);
        }
    }
}

/// <summary>
/// Shared storage for one raycast result, reached through the WeaponRaycast properties.
/// </summary>
internal sealed class WeaponRaycastInfo
{
    public Vector3 targetPoint = Vector3.zero;// this is the position without fake-aim adjustments.
    public int hitTargetId;
    public TargetType hitTargetType;
    public bool hitSomething;
    public Rigidbody targetRigidbody;
}
