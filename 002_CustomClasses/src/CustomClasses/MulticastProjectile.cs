/*
 * Tests projectile hits, and when a radius is set it casts a centre ray plus sixteen offset rays
 * in the plane of T.up and T.right, returning the first hit in array order. The centre ray keeps
 * the caller's parameters. The other rays test only players, skip self and reach 95% of the range.
 */
using UnityEngine;

namespace CustomClasses
{
    class MulticastProjectile : ProjectileBase
    {
        protected float multicastRadius;
        /// <summary>
        /// Reused on every call; only the first amountOfLines entries are read.
        /// </summary>
        private Vector3[] _multicastOffsets = new Vector3[MULTICAST_AMOUNT];
        private const int MULTICAST_AMOUNT = 17;

        protected override bool RaycastProjectileHit(WeaponRaycastUtility.Ray ray, WeaponRaycastUtility.Parameters parameters, ref WeaponRaycastUtility.HitResult hitResult)
        {
            int amountOfLines = 1;
            _multicastOffsets[0] = Vector3.zero;

            if (multicastRadius > float.Epsilon)
            {
                // With a radius of 2, entries 1 to 4 lie 2 units along ±up and ±right. The
                // diagonals 5 to 8 use 1 unit along each axis, which puts them about 1.41 from the
                // centre.
                _multicastOffsets[1] = T.up * -multicastRadius;
                _multicastOffsets[2] = T.up * (multicastRadius);
                _multicastOffsets[3] = T.right * -multicastRadius;
                _multicastOffsets[4] = T.right * (multicastRadius);
                _multicastOffsets[5] = (T.up * 0.5f + T.right * 0.5f) * multicastRadius;
                _multicastOffsets[6] = (T.up * -0.5f + T.right * 0.5f) * multicastRadius;
                _multicastOffsets[7] = (T.up * -0.5f + T.right * -0.5f) * multicastRadius;
                _multicastOffsets[8] = (T.up * 0.5f + T.right * -0.5f) * multicastRadius;
                // Entries 9 to 16 repeat the same pattern at half the radius, so with a radius of
                // 2 the axial points are 1 unit out and the diagonals about 0.71.
                _multicastOffsets[9] = T.up * -multicastRadius * 0.5f;
                _multicastOffsets[10] = T.up * multicastRadius * 0.5f;
                _multicastOffsets[11] = T.right * -multicastRadius * 0.5f;
                _multicastOffsets[12] = T.right * multicastRadius * 0.5f;
                _multicastOffsets[13] = (T.up * 0.5f + T.right * 0.5f) * multicastRadius * 0.5f;
                _multicastOffsets[14] = (T.up * -0.5f + T.right * 0.5f) * multicastRadius * 0.5f;
                _multicastOffsets[15] = (T.up * -0.5f + T.right * -0.5f) * multicastRadius * 0.5f;
                _multicastOffsets[16] = (T.up * 0.5f + T.right * -0.5f) * multicastRadius * 0.5f;
                amountOfLines = MULTICAST_AMOUNT;
            }

            var startPosition = ray.startPosition;
            var startRange = ray.range;

            for (int i = 0; i < amountOfLines; i++)
            {
                if (i != 0)
                {
                    // From the second ray on, these settings and the shorter range apply to every
                    // offset ray. The range comes from the saved startRange, so 100 becomes 95
                    // each time rather than shrinking further.
                    parameters.raycastPlayersOnly = true;
                    parameters.raycastSelf = false;

                    //Slightly decrease range for multicast
                    ray.range = startRange * 0.95f;
                }

                Vector3 multicastOffset = _multicastOffsets[i];
                // Each ray begins at the centre start moved by its own offset alone.
                ray.startPosition = startPosition + multicastOffset;

                bool hit = base.RaycastProjectileHit(ray, parameters, ref hitResult);

                if (hit)
                {
                    // Subtracting the current offset puts the point reported back on the line
                    // of the centre ray.
                    hitResult.hitPoint -= multicastOffset;
                    return hit;
                }
            }
            return false;
        }
    }
}
