/*
 * Plasma cannon projectile variant that speeds up late in flight and widens its aim assist. Once
 * the normal hit test misses and the projectile is older than half a second, it looks for the
 * nearest enemy player lying behind the projectile and casts a short ray toward them. A player hit
 * by that ray is reported as an environment hit just behind the projectile, so it detonates near
 * the target rather than scoring a direct hit. It also plays the level 2 trail sound at reduced
 * volume.
 */
namespace CustomClasses
{
    using UnityEngine;

    using Utility;

    internal class PlasmaCannonProjectileAprilFools : PlasmaCannonProjectile
    {
        private const float HELPRAY_MAX_DIST = 4.2f;
        private const float HELPRAY_AIRBORNE_MULT = 3.2f;
        private const float HELPRAY_REQUIRED_PROJECTILE_AGE = 0.50f;
        private const float ACCELERATION_START_TIME = 4.5f;
        private const float ACCELERATION_MULT = .36f;
        private const float MAX_TIME_OFFSET = 6.0f;

        #region ProjectilePosition

        /// <summary>
        /// Past 4.5 s, the time fed to the base curve gets an extra offset of 0.36·(t−4.5)², capped
        /// at 6. Example: t = 6.5 gives 0.36·4 = 1.44, so the base curve is read at 7.94; from
        /// about t = 8.58 the offset stays at 6.
        /// </summary>
        protected override Vector3 CalculatePosition(float t)
        {
            if (t > ACCELERATION_START_TIME)
            {
                var deltaTime = t - ACCELERATION_START_TIME;
                t += Mathf.Min(MAX_TIME_OFFSET, deltaTime * deltaTime * ACCELERATION_MULT);
            }

            return base.CalculatePosition(t);
        }

        #endregion

        #region Helpray

        private bool IsAirborne(Rigidbody rb)
        {
            // A player counts as airborne when a 10-unit downward ray from 0.2 above its centre of
            // mass hits no interactive environment.
            return !Physics.Raycast(rb.worldCenterOfMass + Vector3.up * 0.20f, Vector3.down, 10f, GameLayers.INTERACTIVE_ENVIRONMENT);
        }

        protected override bool RaycastProjectileHit(WeaponRaycastUtility.Ray ray, WeaponRaycastUtility.Parameters parameters, ref WeaponRaycastUtility.HitResult hitResult)
        {
            bool proj_hit = base.RaycastProjectileHit(ray, parameters, ref hitResult);
            if (proj_hit)
            {
                return true;
            }

            if (age <= HELPRAY_REQUIRED_PROJECTILE_AGE)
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
            float maxHelprayDistance = HELPRAY_MAX_DIST;

            for (int i = 0; i < count; i++)
            {
                var targetPlayerId = livePlayers[i];

                if (_playerTeamsContainer.ArePlayersOnTheSameTeam(TargetType.Player, targetPlayerId, _ownerId))
                {
                    continue;
                }

                var targetRigidbody = _rigidbodyDataContainer.GetRigidBodyData(TargetType.Player, targetPlayerId);

                var distance = Vector3.Distance(targetRigidbody.worldCenterOfMass, pos);
                // Grounded targets get a range of 4.2 and airborne ones 4.2 × 3.2 = 13.44; targets
                // are searched up to three times that, 12.6 or 40.32.
                float helpRayDistance = HELPRAY_MAX_DIST;
                if (IsAirborne(targetRigidbody))
                {
                    helpRayDistance *= HELPRAY_AIRBORNE_MULT;
                }

                if (distance < playerDistance && distance < helpRayDistance * 3)
                {
                    var vectorToPlayer = (targetRigidbody.worldCenterOfMass - pos).normalized;

                    // A dot product below −0.2 means the player is more than about 101.5° from the
                    // flight direction, so mostly behind the projectile; since playerDistance only
                    // shrinks when both tests pass, the nearest such player wins.
                    if (Vector3.Dot(dir, vectorToPlayer) < -0.2f)
                    {
                        maxHelprayDistance = helpRayDistance;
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

            ray.startPosition = pos;
            ray.direction = (playerRigidBody.worldCenterOfMass - pos).normalized;
            // The cast uses the chosen player's single range, not the three-times search radius,
            // so a grounded candidate 10 units away is found but out of reach.
            ray.range = maxHelprayDistance;

            var castHit = WeaponRaycastUtility.RaycastWeaponHit(ray, parameters, ref hitResult);

            // Only player hits are rewritten; environment or other hits from the cast are returned
            // as they are.
            if (castHit && hitResult.targetType == TargetType.Player)
            {
                // The hit point is pos − 2·dir, back along the original flight direction.
                hitResult.hitPoint = ray.startPosition - dir * 2.0f;
                hitResult.gridHit = default(GridAllignedLineCheck.GridAlignedHitResult);
                hitResult.hitSelf = false;
                hitResult.hitOwnBase = false;
                hitResult.hitTargetId = -1;
                hitResult.targetType = TargetType.Environment;
                hitResult.hitAlly = false;
            }

            return castHit;
        }

        #endregion

        #region PresentationLogic

        protected override void StartAudio()
        {
            // Plays the level 2 trail sound on this object, then sets that event's volume to
            // 0.667.
            var soundTrailId = PlasmaCannonProjectileData.TrailSoundLvl2;
            Fabric.EventManager.Instance.PostEvent(soundTrailId, Fabric.EventAction.PlaySound, gameObject);
            Fabric.EventManager.Instance.PostEvent(soundTrailId, Fabric.EventAction.SetVolume, 0.667f, gameObject);
        }

        protected override void StopAudio()
        {
            Fabric.EventManager.Instance.PostEvent(PlasmaCannonProjectileData.TrailSoundLvl2, Fabric.EventAction.StopSound,
                gameObject);
        }

        #endregion
    }
}
