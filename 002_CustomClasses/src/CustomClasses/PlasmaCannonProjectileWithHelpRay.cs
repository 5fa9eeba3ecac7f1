/*
 * Plasma cannon projectile variant with an aim assist whose range grows with projectile age. After
 * the normal hit test misses and the projectile is older than 0.2 s, it picks the nearest enemy
 * player within the search radius and finds that player's closest remaining cube. The shot counts
 * as a hit if that cube is within the current range and no interactive environment lies in
 * between, and it is then reported as an environment hit just behind the projectile rather than a
 * hit on the player.
 */
namespace CustomClasses
{
    using UnityEngine;

    internal class PlasmaCannonProjectileWithHelpRay : PlasmaCannonProjectile
    {
        private const float HELPRAY_MAX_DIST = 1.8f;
        private const float HELPRAY_GROUNDED_MULT = 1f;
        private const float HELPRAY_MIN_PROJECTILE_AGE = 0.20f;
        private const float HELPRAY_MAX_PROJECTILE_AGE = 0.6f;

        private const float AIRBORNE_DISTANCE = 8f;

        private bool IsAirborne(Rigidbody rb)
        {
            // A player counts as airborne when an 8-unit downward ray from 0.2 above its centre of
            // mass hits no interactive environment.
            return !Physics.Raycast(rb.worldCenterOfMass + Vector3.up * 0.20f, Vector3.down, AIRBORNE_DISTANCE,
                GameLayers.INTERACTIVE_ENVIRONMENT);
        }

        protected override bool RaycastProjectileHit(WeaponRaycastUtility.Ray ray, WeaponRaycastUtility.Parameters parameters, ref WeaponRaycastUtility.HitResult hitResult)
        {
            bool proj_hit = base.RaycastProjectileHit(ray, parameters, ref hitResult);
            if (proj_hit)
            {
                return true;
            }

            if (age <= HELPRAY_MIN_PROJECTILE_AGE)
            {
                return false;
            }

            Vector3 pos = position;
            Vector3 dir = ray.direction;

            var livePlayers = _livePlayersContainer.GetLivePlayers(TargetType.Player);
            var count = livePlayers.Count;

            Rigidbody playerRigidBody = null;
            int playerID = -1;
            float playerDistance = float.MaxValue;
            // Progress runs from 0 at 0.2 s to 1 at 0.6 s and is clamped below at 0.2, the value
            // of HELPRAY_MIN_PROJECTILE_AGE. Example: age 0.3 gives 0.25 and a range of 0.45; age
            // 0.25 gives 0.125, raised to 0.2 for a range of 0.36; from 0.6 s the range is the
            // full 1.8.
            float normalizedProgress = Mathf.Clamp(
                (age - HELPRAY_MIN_PROJECTILE_AGE) /
                (HELPRAY_MAX_PROJECTILE_AGE - HELPRAY_MIN_PROJECTILE_AGE),
                HELPRAY_MIN_PROJECTILE_AGE, 1f);
            float maxHelprayDistance = HELPRAY_MAX_DIST * normalizedProgress;

            for (int i = 0; i < count; i++)
            {
                var targetPlayerId = livePlayers[i];

                if (_playerTeamsContainer.ArePlayersOnTheSameTeam(TargetType.Player, targetPlayerId, _ownerId))
                {
                    continue;
                }

                var targetRigidbody = _rigidbodyDataContainer.GetRigidBodyData(TargetType.Player, targetPlayerId);

                var distance = Vector3.Distance(targetRigidbody.worldCenterOfMass, pos);

                // Players are searched up to ten times the current range, 18 at full range, though
                // the final test uses the range itself.
                if (distance < playerDistance && distance < maxHelprayDistance * 10)
                {
                    var vectorToPlayer = (targetRigidbody.worldCenterOfMass - pos).normalized;

                    // The threshold is the value 0.2, so a player passes when more than about
                    // 78.5° from the flight direction; the nearest passing player is kept.
                    if (Vector3.Dot(dir, vectorToPlayer) < HELPRAY_MIN_PROJECTILE_AGE)
                    {
                        playerRigidBody = targetRigidbody;
                        playerDistance = distance;
                        playerID = targetPlayerId;
                    }
                }
            }

            if (playerID == -1 || playerRigidBody == null)
            {
                return false;
            }

            if (!IsAirborne(playerRigidBody))
            {
                // With HELPRAY_GROUNDED_MULT at 1, this leaves the range as it is for grounded
                // targets.
                maxHelprayDistance *= HELPRAY_GROUNDED_MULT;
            }

            var machineMap = _machineManager.GetMachineMap(TargetType.Player, playerID);

            Vector3 closestWorldPosition = Vector3.zero;
            float shortestCubeDistance = float.MaxValue;
            InstantiatedCube closestCube = null;

            foreach (var cube in machineMap.GetRemainingCubes())
            {
                var worldPosition = GridScaleUtility.GetCubeWorldPosition(
                   cube.gridPos,
                   playerRigidBody,
                   MachineScale.PlayerData
               );

                // check if this cube is closer than the previous closest one
                var distance = Vector3.Distance(pos, worldPosition);
                // Shielded cubes count as 10% closer, so a shielded cube at 2.0 (scored 1.8) beats
                // a bare one at 1.9; the scaled value is what is later compared with the range.
                if (cube.shields > 0)
                {
                    distance *= 0.9f;
                }

                if (distance < shortestCubeDistance)
                {
                    closestWorldPosition = worldPosition;
                    shortestCubeDistance = distance;
                    closestCube = cube;
                }
            }

            if (closestCube != null)
            {
                ray.direction = (closestWorldPosition - pos).normalized;
            }
            else
            {
                ray.direction = (playerRigidBody.worldCenterOfMass - pos).normalized;
            }

            // The start is pulled back by 0.1 of the original flight direction.
            ray.startPosition = pos - dir * 0.1f;
            ray.range = maxHelprayDistance;

            Utility.Console.Log(
                string.Format("HELPRAY raycasting towards {0}, distance: {1:F2}. Closest cube dist: {2:F2}, range: {3:F2}",
                    playerID, playerDistance, shortestCubeDistance, ray.range)
               );

            // If the machine has no remaining cubes, shortestCubeDistance stays at float.MaxValue,
            // so this is false and the linecast never runs.
            bool castHit = shortestCubeDistance < ray.range && //distance to hit point should be less than our set range and
                !Physics.Linecast(
                    pos,
                    closestWorldPosition,
                    GameLayers.INTERACTIVE_ENVIRONMENT); //the raycast should not be obstructed by environment.

            if (castHit)
            {
                // The hit point ends at pos − 0.6·dir: 0.1 from the start offset plus 0.5 here.
                hitResult.hitPoint = ray.startPosition - dir * 0.5f;
                hitResult.gridHit = default(GridAllignedLineCheck.GridAlignedHitResult);
                hitResult.hitSelf = false;
                hitResult.hitOwnBase = false;
                hitResult.hitTargetId = -1;
                hitResult.targetType = TargetType.Environment;
                hitResult.hitAlly = false;
            }

            return castHit;
        }
    }
}
