/*
 * Reusable projectile that flies on a closed-form ballistic path and is ticked by TickBehaviour
 * while its GameObject is active. SetProjectileParameters arms it: it stores the launch position,
 * velocity and time, caches trail and particle settings on first use, and reattaches the trail.
 * Each Tick advances the projectile's own clock and fades visuals near the range or lifetime
 * limit. It then raycasts from the previous position to a predicted next position, and on a hit it
 * reports damage to the firing weapon. Every end of flight goes through Deactivate, which detaches
 * the trail, disables the object and clears the weapon reference.
 */
using CustomClasses.Weapons;
using DesignByContract;
using Framework.Tick;
using Simulation;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CustomClasses
{
    internal abstract class ProjectileBase : MonoBehaviour, ITickable
	{
        /// <summary>
        /// Fraction of maximum range and lifetime after which fading starts; 0.8 fades over the
        /// last 20 percent of either.
        /// </summary>
        protected float _sfxFadeTimeRatio = 0.8f;

	    protected RigidbodyDataContainer _rigidbodyDataContainer;
	    protected MachineRootContainer _machineRootContainer;
	    protected PlayerTeamsContainer _playerTeamsContainer;
	    protected NetworkMachineManager _machineManager;
	    protected LivePlayersContainer _livePlayersContainer;

	    /// <summary>
	    /// Set on the first SetProjectileParameters call and never cleared in this class.
	    /// </summary>
	    protected bool wasFiredAtleastOnce { get; private set; }
	    protected Transform T;
	    protected GameObject GO;

	    /// <summary>
	    /// _position is the point placed this tick; _oldPosition is the previous tick's point and
	    /// the start of the next collision ray.
	    /// </summary>
	    private Vector3 _position;
        private Vector3 _oldPosition;

        protected IProjectileWeapon _firingWeapon;

        protected Vector3 _initPos;
        protected Vector3 _initVel;
        protected float _initTime;
        protected int _level;
        protected float _maxProjectileRange;
        protected float _maxProjectileTime;
        protected int _ownerId;
        protected bool _isEnemy;

        /// <summary>
        /// Seconds of simulated flight. _time starts at the launch time plus the clamped offset and
        /// grows by each tick's dt, so age can run ahead of wall-clock time since launch.
        /// </summary>
        internal float age { get { return _time - _initTime; } }
        protected bool _isMegaProjectile;

        protected bool _reportDamage;

        /// <summary>
        /// Captured from Physics.gravity at launch, so later gravity changes don't bend a
        /// projectile already in flight.
        /// </summary>
        protected Vector3 _g;
        protected Vector3 _originalScale;

        protected float _time;
        /// <summary>
        /// Extra seconds added to the collision look-ahead; this class never assigns it, so it is 0
        /// unless a subclass sets it.
        /// </summary>
        protected float _predictionBonusAmount;
        /// <summary>
        /// Held by reference, so later changes to the caller's list apply to the raycasts.
        /// </summary>
        private List<Collider> _ignoredColliders;

        //TRAILS N SH-TRAILS
		protected TrailRenderer _trailSFX;
		protected Material _trailOriginalMat;
		private float _trailTime;
		private float _trailStartWidth;
		private float _trailEndWidth;
		private bool _savedTrailTransform;
		private Vector3 _trailLocalPos;
		private Quaternion _trailLocalRot;
        /// <summary>
        /// Start sizes are captured once, so fading and ResetSFX scale from the original values
        /// rather than compounding.
        /// </summary>
        protected ParticleSystem[] _particles;
        protected float[] _originalParticleSizes;
        
        internal void InjectDependencies(MachineRootContainer machineRootContainer,
            PlayerTeamsContainer playerTeamsContainer, NetworkMachineManager machineManager,
            LivePlayersContainer livePlayersContainer, RigidbodyDataContainer rbDataContainer)
	    {
	        _machineRootContainer = machineRootContainer;
	        _playerTeamsContainer = playerTeamsContainer;
	        _machineManager = machineManager;
	        _livePlayersContainer = livePlayersContainer;
	        _rigidbodyDataContainer = rbDataContainer;
	    }

		internal Vector3 position
		{
			get { return CalculatePosition(age); }
		}

	    /// <summary>
	    /// Constant-acceleration path p0 + v*t + g*t*t/2. For example, v=(0,0,100), g=(0,-9.81,0)
	    /// and t=0.5 give p0+(0,-1.23,50).
	    /// </summary>
	    protected virtual Vector3 CalculatePosition(float t)
	    {
	        Vector3 v = _initVel * t;
	        Vector3 p = 0.5f * _g * t * t;

	        return _initPos + v + p;
	    }

	    /// <summary>
	    /// Arms the projectile for a new flight. Call it before the first Tick, since Tick reads
	    /// _firingWeapon and the launch fields.
	    /// </summary>
	    internal virtual void SetProjectileParameters(bool reportDamage, Vector3 initPosition, Vector3 initVel, IProjectileWeapon firingWeapon,
			bool isEnemy, int ownerId, int level, bool isMega, float timeOffset)
		{
		    wasFiredAtleastOnce = true;
            this.T.localScale = _originalScale;
            this.T.position = initPosition;
		    _oldPosition = initPosition;
            // Points the transform's up axis along the launch direction, the same convention Tick
            // keeps during flight.
            this.T.up = initVel.normalized;

		    // Damage is reported only in the Simulation state, even if the caller asked for it;
		    // replays and other states never report.
		    _reportDamage = reportDamage && WorldSwitching.GetGameState() == global::GameState.Simulation;

		    _initPos = initPosition;
			_initVel = initVel;
            this._firingWeapon = firingWeapon;
			this._level = level;
			this._isEnemy = isEnemy;
		    this._ownerId = ownerId;

            _maxProjectileRange = _firingWeapon.maxProjectileRange;
            _maxProjectileTime = _firingWeapon.maxProjectileLifetime;

            _initTime = TimeC.timeSinceLevelLoad;
            _isMegaProjectile = isMega;
            // The offset is clamped to [0, lifetime - 0.1]; for example, lifetime 2 and offset 5
            // give 1.9, so the projectile starts with 0.1 s of lifetime left.
            timeOffset = Mathf.Clamp(timeOffset, 0f, _maxProjectileTime - 0.1f);
		    _time = _initTime + timeOffset;
            _g = Physics.gravity;

            //TRAIL SFX
            if (!_trailSFX)
            {
                // The trail lookup and its original time, widths and material are captured on the
                // first arm only. Fading later overwrites these on the trail, and OnBeforeDisable
                // writes them back.
                _trailSFX = this.GetComponentInChildren<TrailRenderer>();
                if (_trailSFX)
                {
                    _trailTime = _trailSFX.time;
                    _trailStartWidth = _trailSFX.startWidth;
                    _trailEndWidth = _trailSFX.endWidth;
                    _trailOriginalMat = _trailSFX.sharedMaterial;
                }
            }

            // Particle systems and their start sizes are likewise cached only once.
            if (_particles == null)
            {
                _particles = this.GetComponentsInChildren<ParticleSystem>();
                _originalParticleSizes = new float[_particles.Length];
                for (int i = 0; i < _particles.Length; i++)
                {
                    _originalParticleSizes[i] = _particles[i].startSize;
                }
            }

		    if (!_trailSFX)
		        return;

		    // The first arm records the trail's local pose. Later arms reparent the trail, which
		    // OnBeforeDisable may have detached, and restore that pose.
		    if (!_savedTrailTransform)
		    {
		        _trailLocalPos = _trailSFX.transform.localPosition;
		        _trailLocalRot = _trailSFX.transform.localRotation;
		        _savedTrailTransform = true;
		    }
		    else
		    {
		        _trailSFX.transform.SetParent(T);
		        _trailSFX.transform.localPosition = _trailLocalPos;
		        _trailSFX.transform.localRotation = _trailLocalRot;
		    }
			//TRAIL SFX
		}

        /// <summary>
        /// Caches the transform, the GameObject and the prefab scale that fading shrinks and arming
        /// restores.
        /// </summary>
        protected virtual void Awake()
        {
            T = transform;
            GO = gameObject;
            _originalScale = T.localScale;
        }
		
        private void OnEnable()
        {
            // Registration pairs with the removal in OnDisable, so only active projectiles are
            // ticked; errors in the subclass hook are logged rather than thrown.
            TickBehaviour.Instance.Add(this);
            try
            {
                OnProjectileEnable();
            }
            catch (Exception ex)
            {
                Utility.Console.LogError(new Exception("OnProjectileEnabled error", ex));
            }
        }

        private void OnDisable()
        {
            TickBehaviour.Instance.Remove(this);
            // _particles stays null until the first SetProjectileParameters, so a projectile
            // disabled before arming skips the reset.
            if (_particles != null)
                ResetSFX();

            try
            {
                OnProjectileDisable();
            }
            catch (Exception ex)
            {
                Utility.Console.LogError(new Exception("OnProjectileDisabled error", ex));
            }
        }

        private void OnBeforeDisable()
        {
            //TRAIL SFX
            if (_trailSFX != null)
            {
                // A trail older than 0.03 s is unparented so it keeps showing once the projectile
                // is disabled; a younger one is disabled along with it.
                if (age > 0.03f)
                {
                    _trailSFX.transform.SetParent(null);
                }
                // Puts back the trail settings that UpdateFadeSFX changed, ready for the next
                // flight.
                _trailSFX.time = _trailTime;
                _trailSFX.endWidth = _trailEndWidth;
                _trailSFX.startWidth = _trailStartWidth;
            }
			//TRAIL SFX
        }

	    /// <summary>
	    /// OnBeforeDisable runs before SetActive(false) so the trail is unparented before its
	    /// parent disables. Disabling then triggers OnDisable, and CleanUpReferences runs last.
	    /// </summary>
	    protected void Deactivate()
	    {
            try
            {
                OnBeforeDisable();
            }
            catch (Exception ex)
            {
                Utility.Console.LogError(new Exception("OnBeforeDisable error", ex));
            }
            
	        GO.SetActive(false);
            CleanUpReferences();
	    }

	    protected virtual void OnProjectileEnable()
	    {

	    }

	    protected virtual void OnProjectileDisable()
	    {

	    }

        internal void SetIgnoredColliders(List<Collider> colList)
	    {
	        _ignoredColliders = colList;
	    }

        /// <summary>
        /// Applies direct damage to root of the hit machine. No offset damage calculation.
        /// </summary>
        /// <returns>True if raycast hits</returns>
        protected virtual bool CheckForCollison(Vector3 currentPos, Vector3 nextPos)
        {
            // Without damage reporting, collisions are tested only on some frames, sparser as the
            // active plasma projectile count grows: every 2nd frame below 64, every 3rd from 64,
            // every 5th from 128 and every 9th from 256.
            if (!_reportDamage)
            {
                //Only collide in every n-th frame until certain projectile count is reached
                if (PlasmaCannonProjectileData.ActiveProjectileCount >= 256)
                {
                    if (TimeC.framesSinceSceneStart % 9 != 0) return false;
                }
                else if (PlasmaCannonProjectileData.ActiveProjectileCount >= 128)
                {
                    if (TimeC.framesSinceSceneStart % 5 != 0) return false;
                }
                else if (PlasmaCannonProjectileData.ActiveProjectileCount >= 64)
                {
                    if (TimeC.framesSinceSceneStart % 3 != 0) return false;
                }
                else
                {
                    if (TimeC.framesSinceSceneStart % 2 != 0) return false;
                }
            }

            var raydir = nextPos - currentPos;
            // The ray is the segment length plus 0.1, so it slightly overshoots the next position.
            var magnitude = Vector3.Distance(nextPos, currentPos) + 0.1f;
            raydir.Normalize();

            var ray = new WeaponRaycastUtility.Ray();
            ray.startPosition = currentPos;
            ray.direction = raydir;
            ray.range = magnitude;

            var hitResult = new WeaponRaycastUtility.HitResult();
            hitResult.hitPoint = currentPos;
            hitResult.normal = -raydir;

            var parameters = new WeaponRaycastUtility.Parameters();
            parameters.machineRootContainer = _machineRootContainer;
            parameters.playerTeamsContainer = _playerTeamsContainer;
            parameters.machineManager = _machineManager;
            // Friendly projectiles test against enemy fusion shields, and enemy projectiles test
            // against ally shields.
            parameters.fusionShieldTag = !_isEnemy ? WeaponRaycastUtility.ENEMY_FUSION_SHIELD_TAG : WeaponRaycastUtility.ALLY_FUSION_SHIELD_TAG;
            parameters.shooterId = _ownerId;
            parameters.ignoredColliders = _ignoredColliders;
            parameters.ignoredSelfCells = _firingWeapon.occupiedCells;
            parameters.ignorePendingDamage = true;
            if (RaycastProjectileHit(ray, parameters, ref hitResult))
            {
                //TRAIL SFX
                if (_trailSFX != null)
                {
                    // Snaps the trail to the impact point before the projectile is deactivated.
                    _trailSFX.transform.position = hitResult.hitPoint;
                }
                //TRAIL SFX
                if (_reportDamage)
                {
                    var isMachineRoot = false;
                    var timeAlive = age;
                    var reportDamage = true;

					// Does this rigidbody exist in the cache?
	                CachedRB cachedRb;
					// Only hits on transforms absent from RigidbodyCache reach OnProjectileHit; a
					// hit on a cached transform reports nothing here.
					if (!RigidbodyCache.TryGet(hitResult.hitTransformRoot, out cachedRb))
					{
						IMachineMap machineMap = null;

						// A machine map is fetched only for destructible targets; if the lookup
						// fails it is logged, and the hit is still reported with a null map.
						isMachineRoot = LayerToTargetType.IsTargetDestructible(hitResult.targetType);
						try
						{
						    if (isMachineRoot)
						    {
						        machineMap = _machineManager.GetMachineMap(hitResult.targetType, hitResult.hitTargetId);
						    }
						
						}
						catch (Exception ex)
						{
							Utility.Console.LogError(ex);
						}
						
						if (reportDamage)
						{
							// A self hit counts only when the hit target id is this projectile's
							// owner.
							_firingWeapon.OnProjectileHit(isMachineRoot, hitResult.hitSelf && hitResult.hitTargetId == _ownerId,
								hitResult.hitAlly, hitResult.hitOwnBase, hitResult.gridHit.hitGridPos, hitResult.hitTargetId,
								_initPos, hitResult.hitPoint, hitResult.normal, timeAlive, machineMap, hitResult.targetType);
						}
					}
				}

                // Any raycast hit ends the flight, whether or not damage was reported.
                Deactivate();
                return true;
            }
            return false;
        }

        protected virtual bool RaycastProjectileHit(WeaponRaycastUtility.Ray ray, WeaponRaycastUtility.Parameters parameters, ref WeaponRaycastUtility.HitResult hitResult)
        {
            return WeaponRaycastUtility.RaycastWeaponHit(ray, parameters, ref hitResult);
        }

	    private void UpdateFadeSFX(float distanceTravelled, float flightTime)
	    {
            // Fading starts past 80 percent of range or lifetime. For example, with range 100,
            // lifetime 2, 90 travelled and 1 s flown: rangeAlpha = 1 - (90-80)/20 = 0.5 and
            // fuseAlpha = 1 - (1-1.6)/0.4 = 2.5, so alpha is 0.5.
            float fadeRange = _maxProjectileRange * _sfxFadeTimeRatio;
            float fadeTime = _maxProjectileTime * _sfxFadeTimeRatio;

            if (distanceTravelled > fadeRange || flightTime > fadeTime)
            {
                float rangeDist = _maxProjectileRange - fadeRange;
                float fuseDist = _maxProjectileTime - fadeTime;
                var rangeAlpha = (1) - ((1) / rangeDist) * (distanceTravelled - fadeRange);
                var fuseAlpha = (1) - ((1) / fuseDist) * (flightTime - fadeTime);
                var alpha = Mathf.Clamp01(Mathf.Min(rangeAlpha, fuseAlpha));

                if (_trailSFX != null)
                {
                    _trailSFX.time = _trailTime * alpha;
                    // Start width and overall scale never drop below 10 percent, while trail time,
                    // end width and particle size can fall to zero.
                    _trailSFX.startWidth = _trailStartWidth * Mathf.Max(0.1f, alpha);
                    _trailSFX.endWidth = _trailEndWidth * alpha;
                }

                for (int i = 0; i < _particles.Length; i++)
                {
                    var particle = _particles[i];
                    // Start colour becomes white with the fade alpha, replacing any authored tint;
                    // ResetSFX sets it back to plain white.
                    particle.startColor = new Color(1f, 1f, 1f, alpha);
                    particle.startSize = _originalParticleSizes[i] * alpha;
                }

                T.localScale = _originalScale * Mathf.Max(0.1f, alpha);

                OnUpdateFadeSFX(alpha);
            }
	    }

	    protected virtual void OnUpdateFadeSFX(float travelRatio)
	    {

	    }

        public void Tick(float deltaSec)
		{
			// While paused, the tick returns without advancing the flight clock.
			if (Time.timeScale == 0f)
				return;

		    // A missing or removed weapon ends the flight, including one already cleared by
		    // CleanUpReferences.
		    if (_firingWeapon == null || _firingWeapon.removedFromWorld)
		    {
		        Deactivate();
		        return;
		    }

			// This is the straight-line distance from launch to the last placed position, not the
			// path length.
			var distanceTravelled = Vector3.Distance(_initPos, T.position);
            var flightTime = age;
            try
            {
                UpdateFadeSFX(distanceTravelled, flightTime);
            }
            catch (Exception e)
            {
                Utility.Console.LogError(e);
            }

		    // The limits use values from before this tick's step, so the final placement can lie
		    // slightly beyond them.
		    if (distanceTravelled > _maxProjectileRange || flightTime > _maxProjectileTime)
		    {
		        Deactivate();
		        return;
		    }

		    float dt;
		    if (WorldSwitching.GetGameState() == GameState.SimulationReplay)
		    { 
		        dt = deltaSec;
		    }
		    else
		    { 
		        // Live play caps the step at twice the real frame time and at 1/15 s, while
		        // replays use the given step. For example, deltaSec 0.2 with realDeltaTime 0.05
		        // gives 0.0667.
		        dt = Mathf.Min(deltaSec, TimeC.realDeltaTime * 2f, 0.06666667f);
		    }

	        _time += dt;

		    // position evaluates the path at the updated age; nextPos looks one more step, plus
		    // any prediction bonus, ahead.
		    _position = position;
			
			var nextPos = CalculatePosition(age + dt + _predictionBonusAmount);

			// The ray runs from last tick's position to the predicted one, spanning this tick's
			// move and the next step.
			var collided = CheckForCollison(_oldPosition, nextPos);
		    if (!collided)
		    {
				var raydir = nextPos - _position;

				// Keeps up along the direction of travel, as at launch; forward is derived from
				// the cross product with the current right axis.
				var updir = Vector3.Cross(raydir, T.right);
				T.position = _position;
				T.rotation = Quaternion.LookRotation(updir, raydir);
			}

		    // This runs even after a hit, though the hit has already disabled the object.
		    _oldPosition = _position;
		}
        
	    /// <summary>
	    /// A random jitter of up to 2 percent on particle sizes makes each reuse look slightly
	    /// different.
	    /// </summary>
	    protected virtual void ResetSFX()
	    {
            T.localScale = _originalScale;
            for (int i = 0; i < _particles.Length; i++)
            {
                _particles[i].startColor = Color.white;
                _particles[i].startSize = _originalParticleSizes[i] * UnityEngine.Random.Range(0.98f, 1.02f);
            }
	    }

		/// <summary>
		/// Undoes SetTrailMaterial with the material captured on the first arm; it does nothing
		/// before a trail has been found.
		/// </summary>
		internal void ResetMaterial()
		{
            if (_trailSFX != null && _trailOriginalMat != null)
            {
                _trailSFX.sharedMaterial = _trailOriginalMat;
            }
		}

	    internal void SetTrailMaterial(Material material)
	    {
	        _trailSFX.sharedMaterial = material;
	    }

	    /// <summary>
	    /// Runs after the object is disabled. It resets the level to 1 and drops the weapon, so the
	    /// next SetProjectileParameters must supply them.
	    /// </summary>
	    protected virtual void CleanUpReferences()
	    {
            _firingWeapon = null;
            _level = 1;
	        _isMegaProjectile = false;
	    }
    }
}
