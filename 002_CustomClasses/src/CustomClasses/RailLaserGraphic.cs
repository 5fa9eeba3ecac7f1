/*
 * Draws one player's rail-gun laser pointer from a beam object and a dot object that Show takes
 * and Hide releases. While shown, UpdateRender receives the gun to aim from and moves both objects
 * to the aim point. The local player, or anyone in singleplayer, gets a fresh weapon raycast from
 * the gun's muzzle. Other players use their networked raycast target and driving seat position.
 * The beam sits at the end point, faces back to the start and stretches with the distance, and
 * AttachLight adds a light on the dot.
 */
using UnityEngine;

namespace CustomClasses
{
    internal class RailLaserGraphic
    {
        public int ownerId { get; private set; }
        public bool isLocalPlayer { get; private set; }
        /// <summary>
        /// True only while shown with a beam or a dot held; Show with two nulls leaves this false.
        /// </summary>
        public bool IsShowing { get { return _isShown && (_myLaserBeam != null || _myLaserDot != null); } }

		/// <summary>
		/// RailStateGraphicsV2 stores its last show decision here, so it calls Show or Hide only
		/// when that decision changes.
		/// </summary>
		internal bool previouslyShown;

		private bool _isShown;

        private float _lastLaserDistance;

        /// <summary>
        /// Replaced on every UpdateRender call, even while hidden.
        /// </summary>
        private InternalRailGun _emitterGun;

        private MeshRenderer _myLaserBeamMesh;
        private Transform _myLaserBeam;
        private Transform _myLaserDot;

        /// <summary>
        /// Fetched from Camera.main the first time a render runs with a gun.
        /// </summary>
        private Transform _camera;
        private WeaponRaycastContainer _weaponRaycastContainer;
        private MachineRootContainer machineRootContainer;
        private DrivingSeatsContainer drivingSeatsContainer;
        private PlayerTeamsContainer playerTeamsContainer;
        private NetworkMachineManager machineManager;




        public void Show(GameObject laserBeamObj, GameObject laserDotObj)
        {
            // Hiding first deactivates and drops any objects from an earlier Show, so repeated
            // calls never leave old ones active.
            Hide();

            _isShown = true;
           
            

            if (laserBeamObj != null)
            {
                _myLaserBeam = laserBeamObj.transform;
                _myLaserBeam.gameObject.SetActive(true);
                _myLaserBeamMesh = laserBeamObj.GetComponentInChildren<MeshRenderer>();

                // The offset is set on the shared material, so every renderer using it changes
                // too; a beam without a MeshRenderer throws here, and that is logged while the
                // beam stays shown.
                try
                {
                    if (_myLaserBeamMesh.sharedMaterial != null)
                    {
                        _myLaserBeamMesh.sharedMaterial.mainTextureOffset = new Vector2(0, -0.1f);
                    }
                }
                catch (System.Exception ex)
                {
                    Utility.Console.LogError(ex);
                }
            }
            if (laserDotObj != null)
            {
                _myLaserDot = laserDotObj.transform;
                _myLaserDot.gameObject.SetActive(true);
            }
        }
        public void Hide()
        {
            _isShown = false;
            _myLaserBeamMesh = null;
            // Each object is deactivated before its reference is dropped; with nothing held, Hide
            // only resets its state.
            if (_myLaserBeam != null)
            {
                _myLaserBeam.gameObject.SetActive(false);
                _myLaserBeam = null;
            }
            if (_myLaserDot != null)
            {
                _myLaserDot.gameObject.SetActive(false);
                _myLaserDot = null;
            }
            _lastLaserDistance = 0;
        }

        public void AttachLight()
        {
            if (_myLaserDot == null)
            {
                Utility.Console.LogError($"RailLaserGraphic for player {ownerId} has no laser dot, cannot attach light");
                return;
            }

            // The light starts 0.33 units along the dot's up axis; the two callbacks set it up and
            // then vary it over its life.
            BlinkingLights.StartLight(_myLaserDot.position + _myLaserDot.up * 0.33f, AttachedLight_UpdateFunc, AttachedLight_InitFunc);
        }

        internal void Destroy()
        {
            Utility.Console.Log($"Destroying RailLaserGraphic for player {ownerId}");
            Hide();
        }

        private void AttachedLight_InitFunc(Light light)
        {
            light.color = new Color(0.9f, 0.1f, 0f);
            light.intensity = 3f;
            // Parenting to the dot makes the light follow it as the dot moves on each render.
            light.transform.SetParent(_myLaserDot.transform);
        }

        private void AttachedLight_UpdateFunc(Light light, float lifeTime, float deltaSec)
        {
            const float RANGE = 1.2f;
            // lifeRatio grows over the first 0.25 s of life but never drops below 0.33.
            float lifeRatio = Mathf.Clamp(lifeTime / 0.25f, 0.33f, 1f);

            const float RANGE_VAR = 0.95f;
            const float RANGE_VAR_HIGH = 1.05f;

            // Range is 1.2 times lifeRatio squared, with 5% random jitter on each update: at
            // lifeTime 0.05 the ratio clamps to 0.33, giving about 0.13; at 0.125 it is 0.5,
            // giving 0.3; from 0.25 on it stays near 1.2.
            light.range = RANGE * lifeRatio * lifeRatio * Random.Range(RANGE_VAR, RANGE_VAR_HIGH);
        }

        internal void UpdateRender(float laserLength, InternalRailGun emitterGun)
        {
            _emitterGun = emitterGun;

            if (!_isShown)
            {
                return;
            }

            // ReferenceEquals tests only for a null reference, bypassing any == overload on the
            // gun's type.
            if (!ReferenceEquals(_emitterGun, null))
            {
                if (_camera == null)
                {
                    _camera = Camera.main.transform;
                }

                Vector3 muzzlePos = LookAtAimPoint();
            }
        }


        private Vector3 LookAtAimPoint()
        {
            // Singleplayer always uses the local raycast, whatever isLocalPlayer says.
            if (isLocalPlayer || WorldSwitching.IsSingleplayer())
            {
                return LookAtMyAimPoint();
            }
            else
            {
                return LookAtOtherPlayerAimPoint();
            }

        }

        private Vector3 LookAtMyAimPoint()
        {
            Vector3 muzzlePos = _emitterGun.GetMuzzlePosition();
            Vector3 firingDirection = _emitterGun.GetFiringDirection();

            ////// copypaste from firing logic begin
            WeaponRaycastUtility.Ray ray = new WeaponRaycastUtility.Ray();
            // The ray starts at the gun's ray position for its muzzle and runs along its firing
            // direction up to its maximum range.
            ray.startPosition = _emitterGun.GetRayPosition(muzzlePos);
            ray.direction = firingDirection;
            ray.range = _emitterGun.GetMaxRange();

            WeaponRaycastUtility.Parameters parameters = new WeaponRaycastUtility.Parameters();
            parameters.machineRootContainer = machineRootContainer;
            parameters.playerTeamsContainer = playerTeamsContainer;
            parameters.machineManager       = machineManager;
            parameters.fusionShieldTag      = WeaponRaycastUtility.ENEMY_FUSION_SHIELD_TAG;
            // The local player is passed as the shooter, along with the enemy fusion shield tag.
            parameters.shooterId            = playerTeamsContainer.localPlayerId;

            WeaponRaycastUtility.HitResult result = new WeaponRaycastUtility.HitResult();
            // The normal starts as up, and the dot keeps it unless the raycast writes another.
            result.normal = Vector3.up;
            bool hitReal = WeaponRaycastUtility.RaycastWeaponHit(ray, parameters, ref result);

            Vector3 laserEndPos = result.hitPoint;

            ////// copypaste end



            if (_myLaserBeam != null)
            {
                // Up hint for LookAt, leaning the beam's up axis toward the camera.
                Vector3 playerRelativeAimpoint = _camera.position - _myLaserBeam.position;
                float distance = Vector3.Distance(muzzlePos, laserEndPos);

                // Placed at the end point and aimed back at the muzzle, the beam gets a z scale of
                // distance over 40, e.g. 2 for 80 units.
                _myLaserBeam.localScale = new Vector3(1f, 1f, distance/40f);
                _myLaserBeam.position = laserEndPos;
                _myLaserBeam.LookAt(muzzlePos, playerRelativeAimpoint);
            }
            if (_myLaserDot != null)
            {
                _myLaserDot.position = laserEndPos;
                _myLaserDot.up = result.normal;
            }

            return laserEndPos;
        }


        private Vector3 LookAtOtherPlayerAimPoint()
        {
            // Any exception in here is logged, and the method then returns Vector3.zero.
            try
            {
                var data = drivingSeatsContainer.GetDrivingSeat(TargetType.Player, ownerId);
                WeaponRaycast raycast = _weaponRaycastContainer.GetWeaponRaycast(ownerId);


                Vector3 laserEndPos = raycast.targetPoint;


                if (_myLaserDot != null)
                {
                    _myLaserDot.position = laserEndPos;
                }

                if (_myLaserBeam != null)
                {
                    Vector3 playerRelativeAimpoint = _camera.position - _myLaserBeam.position;
                    // The beam's start is the driving seat position raised 0.33 units.
                    Vector3 myPosition = data.position + new Vector3(0, 0.33f, 0);

                    float distance = Vector3.Distance(myPosition, laserEndPos);

                    _myLaserBeam.localScale = new Vector3(1f, 1f, distance / 40f);
                    _myLaserBeam.position = laserEndPos;
                    _myLaserBeam.LookAt(myPosition, playerRelativeAimpoint);

                    if (_myLaserDot != null)
                    {
                        // Unlike the local case, the remote dot faces the seat instead of
                        // following a surface normal.
                        _myLaserDot.LookAt(myPosition, playerRelativeAimpoint);
                    }
                }
                return laserEndPos;
            }
            catch (System.Exception ex)
            {
                Utility.Console.LogError(ex);
                return Vector3.zero;
            }

        }

        public RailLaserGraphic(int ownerId, bool isLocalPlayer, WeaponRaycastContainer weaponRaycastContainer, MachineRootContainer machineRootContainer, DrivingSeatsContainer drivingSeatsContainer, PlayerTeamsContainer playerTeamsContainer, NetworkMachineManager machineManager)
        {
            this.ownerId = ownerId;
            this.isLocalPlayer = isLocalPlayer;
            // Every container is required; a null one throws ArgumentNullException.
            _weaponRaycastContainer = weaponRaycastContainer ?? throw new System.ArgumentNullException(nameof(weaponRaycastContainer));
            this.machineRootContainer = machineRootContainer ?? throw new System.ArgumentNullException(nameof(machineRootContainer));
            this.drivingSeatsContainer = drivingSeatsContainer ?? throw new System.ArgumentNullException(nameof(drivingSeatsContainer));
            this.playerTeamsContainer = playerTeamsContainer ?? throw new System.ArgumentNullException(nameof(playerTeamsContainer));
            this.machineManager = machineManager ?? throw new System.ArgumentNullException(nameof(machineManager));
        }
    }
}
