/*
 * Picks a player target for an AI weapon and reports whether it may fire at it. DetectTarget runs
 * once per frame: when its randomized retarget cooldown runs out, or no seat is held, it scans
 * live players and filters them by team and heal eligibility. It weights their distance by weapon
 * category and keeps the nearest one with a clear environment line, storing that target's driving
 * seat and rigidbody. It then aims at the held seat, leading it for plasma cannons through the
 * static prediction helpers, and rechecks range, facing angle and line of sight at most every
 * quarter second. DoFullSearch sets a one-call flag that skips the angle and line checks.
 */
using System;
using CustomClasses.Simulation;
using Simulation;
using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// AITargetDetectorBehaviour is responsible for finding a suitable target for a weapon in range
    /// and determines if it is in line of sight as well
    /// </summary>
    internal sealed class AITargetDetectorBehaviour
    {
        /// <summary>
        /// Base seconds between target rescans; each rescan adds a random -0.2 to 0.25, so
        /// intervals range from 0.24 to 0.69 seconds. The same value is also the distance factor
        /// for nearby healable allies.
        /// </summary>
        const float RETARGET_COOLDOWN = 0.44f;

        readonly Transform _thisTransform;

        readonly Rigidbody _thisRigidbody;
        /// <summary>
        /// Seat and rigidbody of the held target; they are only replaced when a scan finds a
        /// candidate, so a target stays held when a later scan finds none.
        /// </summary>
        Transform          _playerSeat;
        Rigidbody          _playerRigidbody;

        readonly AIShootingInfo                   _shootingInfo;
        readonly DrivingSeatsContainer            _drivingSeatsContainer;
        readonly RigidbodyDataContainer           _rigidbodyDataContainer;
        readonly PlayerTeamsContainer             _playerTeamsContainer;
        readonly LivePlayersContainer             _livePlayersContainer;
        readonly MachinesContainer                _machinesContainer;
        readonly CubeHealingPropagator            _cubeHealingPropagator;
        readonly WeaponCategory                   _weaponCategory;
        readonly int                              _myTeam;

        /// <summary>
        /// Last result returned; while it is true, the range, angle and line checks rerun at most
        /// every 0.25 seconds.
        /// </summary>
        bool _foundTarget;
        bool _doFullSearch;

        /// <summary>
        /// Stays null when the transform has no FireTimingMonoBehaviour, and in that case
        /// DetectTarget always returns false.
        /// </summary>
        IWeaponManager _fireTimingManager;
        float          _timeLastChecked;
        /// <summary>
        /// Counts down by frame time; a value below zero triggers a rescan.
        /// </summary>
        float          _retargetCooldown;

        readonly int _lineOfSightLayer;

        float _cosOfAcquisitionAngle = (float)Math.PI;

        public AITargetDetectorBehaviour(Transform thisTransform, DrivingSeatsContainer drivingSeatsContainer,
                                         PlayerTeamsContainer playerTeamsContainer,
                                         RigidbodyDataContainer rigidbodyDataContainer,
                                         MachinesContainer machinesContainer, AIShootingInfo shootingInfo,
                                         LivePlayersContainer livePlayersContainer,
                                         CubeHealingPropagator cubeHealingPropagator, int team)
        {
            _thisRigidbody             = thisTransform.GetComponent<Rigidbody>();
            _thisTransform             = thisTransform;
            _drivingSeatsContainer     = drivingSeatsContainer;
            _playerTeamsContainer      = playerTeamsContainer;
            _rigidbodyDataContainer    = rigidbodyDataContainer;
            _machinesContainer         = machinesContainer;
            _livePlayersContainer      = livePlayersContainer;
            _cubeHealingPropagator     = cubeHealingPropagator;
            _shootingInfo              = shootingInfo;
            _weaponCategory            = shootingInfo.weaponCategory;
            _myTeam                    = team;
            // Stores the cosine so the facing test can compare a dot product directly. For
            // example, 30 degrees gives about 0.866, and the direction to the target must then
            // have a dot with forward above that.
            _cosOfAcquisitionAngle     = Mathf.Cos(_shootingInfo.TargetAcquisitionAngle * Mathf.Deg2Rad);

            var fireTimingMono = thisTransform.GetComponent<FireTimingMonoBehaviour>();
            if (fireTimingMono != null)
                _fireTimingManager = fireTimingMono.weaponManager;

            _lineOfSightLayer = GameLayers.ENVIRONMENT;
        }

        /// <summary>
        /// Accepts the next target in range without the angle and line of sight checks
        /// </summary>
        public void DoFullSearch()
        {
            _doFullSearch = true;
        }

        /// <summary>
        /// Returns true if target is held and shootable
        /// </summary>
        public bool DetectTarget()
        {
            // The cooldown drops on every call, even while a target is held.
            _retargetCooldown -= TimeC.deltaTime;

            if (_retargetCooldown < 0 || _playerSeat == null)
            {
                var players             = _livePlayersContainer.GetLivePlayers(TargetType.Player);
                // Best weighted distance so far; a candidate only wins when its distance is
                // strictly smaller.
                float minDistance = float.MaxValue;

                Rigidbody targetRigidbody = null;
                Transform targetSeat      = null;
                
                foreach (var player in players)
                {
					var playerTeam = _playerTeamsContainer.GetPlayerTeam(TargetType.Player, player);
					
                    // Nano beams accept enemies and any ally that can still be healed; other
                    // weapons skip every player on their own team.
                    if (_weaponCategory == WeaponCategory.NanoBeam)
                    {
                        if (playerTeam == _myTeam && !_cubeHealingPropagator.PlayerCanBeHealed(TargetType.Player, player))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (playerTeam == _myTeam)
                            continue;
                    }

                    var machineId  = _machinesContainer.GetActiveMachineId(TargetType.Player, player);
                    // The player id and active machine id form the key for both the rigidbody
                    // lookup and the driving seat lookup.
                    var combinedId = LookupKey.GetCombinedKeyPlayer(player, machineId);

                    var rigidbody = _rigidbodyDataContainer.GetRigidBodyDataLookupKey(combinedId);
                    // Skips the machine this weapon sits on.
                    if (_thisRigidbody == rigidbody)
                        continue;

                    var drivingSeat = _drivingSeatsContainer.GetDrivingSeatLookupKey(combinedId);
                    // Distance is measured to a point 0.2 units above the target's center of mass,
                    // the same point the later line test aims at.
                    float distance   = Vector3.Distance(_thisRigidbody.worldCenterOfMass, rigidbody.worldCenterOfMass + Vector3.up * 0.2f);


                    // Rail guns within 227.5 units (0.7 of 325) favor targets more than 2 units
                    // above and penalize those below: at 100 units, a target 5 units higher scores
                    // 90 and one 5 units lower scores 110.
                    if (_weaponCategory == WeaponCategory.RailGun)
                    {
                        if (distance < 0.7f * 325f)
                        {
                            var rel_height = rigidbody.worldCenterOfMass.y - _thisRigidbody.worldCenterOfMass.y;

                            if (Mathf.Abs(rel_height) > 2f)
                                distance -= rel_height * 2f;
                        }
                    }
                    else if (_weaponCategory == WeaponCategory.NanoBeam)
                    {
						// Allies within 220 units are weighted by 0.44, so an ally at 200 units
						// scores 88 and beats an enemy at 100.
						if (playerTeam == _myTeam)
						{
							const float healClosesThreshold = 220f; 
							
							if (distance <= healClosesThreshold)
								distance *= RETARGET_COOLDOWN;
						}
                    }

                    if (distance < minDistance)
                    {
						// Allies are accepted without a line test; other players need the segment
						// to their aim point to hit nothing on the line of sight layer.
						if (playerTeam == _myTeam || 
							 !Physics.Linecast(_thisRigidbody.worldCenterOfMass, rigidbody.worldCenterOfMass + Vector3.up * 0.2f,
											  _lineOfSightLayer))
						{
							minDistance = distance;
							targetSeat  = drivingSeat;
							targetRigidbody = rigidbody;
						}
                    }
                }

                // If no candidate passed, the previously held target is kept.
                if (targetSeat != null && targetRigidbody != null)
                {
                    _playerSeat = targetSeat;
                    _playerRigidbody = targetRigidbody;
                }

                // The random offset spreads rescans over time rather than repeating the same
                // interval.
                _retargetCooldown = RETARGET_COOLDOWN + UnityEngine.Random.Range(-0.2f, 0.25f);
            }

            if (_playerSeat == null || _playerRigidbody == null)
            {
                return false;
            }
            if (_fireTimingManager == null)
			{
                return false;
			}

            Vector3 selfPos;

            // The aim point is 0.1 units above the seat transform, not the center of mass used
            // while scanning.
            targetPosition = _playerSeat.transform.position + Vector3.up * 0.1f;
            selfPos = _thisRigidbody.worldCenterOfMass;

            if (_weaponCategory == WeaponCategory.PlasmaCannon)
            {
                // Plasma cannons lead the target using its velocity scaled by a random 0.9 to 1.05
                // and a projectile speed of 130; the helper then applies a second random factor.
                targetPosition = GetVelocityAndGravityPredictedPosition(targetPosition, selfPos, _playerRigidbody.velocity * UnityEngine.Random.Range(0.9f, 1.05f), 130, 1.0f);
            }

            var sqrTargetDistance = (targetPosition - selfPos).sqrMagnitude;

            // Squared lengths avoid a square root; beyond FollowTargetWithinRanges the result
            // becomes false at once.
            if (sqrTargetDistance < _shootingInfo.FollowTargetWithinRanges * _shootingInfo.FollowTargetWithinRanges)
            {
                // A new acquisition is checked right away; a held one is rechecked only after 0.25
                // seconds, and until then the previous result is returned.
                if (!_foundTarget || _timeLastChecked + 0.25f  < Time.time)
                {
                    _timeLastChecked = Time.time;
                    if (_doFullSearch)
                        _foundTarget = true;
                    else
                    {
                        var cannonToTarget = (targetPosition - selfPos).normalized;

                        var dot = Vector3.Dot(cannonToTarget, _thisTransform.forward);

                        // Passes only when the angle between forward and the direction to the
                        // target is within the acquisition angle.
                        if (dot > _cosOfAcquisitionAngle)
                        {
                            if (!_shootingInfo.RequireLineOfSightToFindTarget)
                            {
                                _foundTarget = true;
                            }
                            else
                            {
                                _foundTarget = !Physics.Linecast(_thisRigidbody.worldCenterOfMass, targetPosition + Vector3.up * 0.2f, _lineOfSightLayer);
								
								// If the led aim point is blocked, plasma cannons fall back to the
								// line to the target's actual center of mass.
								if (!_foundTarget && _weaponCategory == WeaponCategory.PlasmaCannon)
								{
									_foundTarget = !Physics.Linecast(_thisRigidbody.worldCenterOfMass, _playerRigidbody.worldCenterOfMass + Vector3.up * 0.2f, _lineOfSightLayer);
								}
                            }
                        }
                    }
                }
            }
            else
                _foundTarget = false;
            // The full search flag lasts for a single call.
            _doFullSearch = false;
            return _foundTarget;
        }
		
		/// <summary>
		/// Leads the target by its velocity, then raises the result to allow for gravity drop; the
		/// velocity is scaled again by a random 0.6 to 1.25.
		/// </summary>
		public static Vector3 GetVelocityAndGravityPredictedPosition(Vector3 targetPos, Vector3 selfPos, Vector3 velocity, float projectileSpeed, float gravityMult = 1f)
        {
            var velocityPrediction = GetVelocityPredictedPosition(targetPos, selfPos, velocity * UnityEngine.Random.Range(0.6f, 1.25f), projectileSpeed);
            var gravityPrediction  = GetGravityPredictedPosition(velocityPrediction, selfPos, projectileSpeed, gravityMult);

            return gravityPrediction;
        }

        /// <summary>
        /// Adds velocity times the flight time at the current distance: 100 units at speed 130
        /// takes about 0.77 seconds, so a target moving at 10 units per second is aimed about 7.7
        /// units ahead.
        /// </summary>
        public static Vector3 GetVelocityPredictedPosition(Vector3 targetPos, Vector3 selfPos, Vector3 velocity, float projectileSpeed)
        {
            var distance = Vector3.Distance(targetPos, selfPos);
            var predictedPos = targetPos + ((distance / projectileSpeed) * velocity);

            return predictedPos;
        }

        /// <summary>
        /// The straight offset brings the result back to targetPos, and half of minus gravity times
        /// flight time squared lifts it. With gravity -9.81, speed 130 and a distance of 130 units,
        /// the time is 1 second and the point sits about 4.9 units above the target.
        /// </summary>
        public static Vector3 GetGravityPredictedPosition(Vector3 targetPos, Vector3 selfPos, float projectileSpeed, float gravityMult = 1f)
        {
            var distance   = Vector3.Distance(selfPos, targetPos);
            var time       = distance / projectileSpeed;
            var directional = (targetPos - selfPos).normalized * projectileSpeed * time;
            var gravity    = -(Physics.gravity) * time * time * gravityMult * 0.5f;

            return selfPos + directional + gravity;
        }

        /// <summary>
        /// Point the weapon should aim at, set on each call that holds a target and has a weapon
        /// manager.
        /// </summary>
        public Vector3 targetPosition
		{
			get;
			private set;
		}
    }
}
