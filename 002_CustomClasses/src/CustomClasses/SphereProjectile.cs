/*
 * Tests projectile hits with a sphere cast of sphereCastRadius. For destructible targets, the hit
 * point is moved onto the ray's centre line at the same distance. A hit at (1, 0, 10) on a ray
 * from the origin along +z becomes about (0, 0, 10.05).
 */
using UnityEngine;

namespace CustomClasses
{
    class SphereProjectile : ProjectileBase
    {
        protected float sphereCastRadius;

        protected override bool RaycastProjectileHit(WeaponRaycastUtility.Ray ray, WeaponRaycastUtility.Parameters parameters, ref WeaponRaycastUtility.HitResult hitResult)
        {
            parameters.sphereCast = true;
            parameters.sphereCastRadius = sphereCastRadius;

            bool hit = base.RaycastProjectileHit(ray, parameters, ref hitResult);

            if (hit)
            {
                if (TargetTypeUtil.IsDestructible(hitResult.targetType))
                {
                    float rayDist = Vector3.Distance(ray.startPosition, hitResult.hitPoint);
                    hitResult.hitPoint = ray.startPosition + ray.direction * rayDist;
                }
            }

            return hit;
        }
    }
}
