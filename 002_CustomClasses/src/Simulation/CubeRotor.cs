/*
 * Holds the tuning values for one rotor block and keeps it registered with an injected rotor
 * controller while the component is enabled. Awake creates the transform handle and the per-rotor
 * data. Start fixes the drag curve slope, overwrites several handling values with fixed numbers,
 * and then records the speed bases that LevelUp scales. OnEnable and OnDisable pair registration
 * with unregistration, and a flag makes sure the controller sees the rotor at most once.
 */
using UnityEngine;
using CustomClasses;

namespace Simulation
{
    class CubeRotor : MonoBehaviour, IVisibilityTracker, IOverclockable
    {
        public float rotorRadius = 1.0f;
        public float zeroTiltRadius = 0.2f;
        public float ceilingHeightModifier = 1f;
        public float maxCarryingMass = 10.0f;

        public float heightAcceleration = 1.0f;
        public float heightMaxChangeSpeed = 1.0f;
        public float strafeAcceleration = 1.0f;
        public float strafeMaxSpeed = 1.0f;
        public float turnAcceleration = 90.0f;
        public float turnMaxRate = 90.0f;
        public float turnTangentalAcceleration = 1.0f;
        public float turnTangentalMaxSpeed = 10.0f;
        public float levelAcceleration = 90.0f;
        public float levelMaxRate = 90.0f;
        public float driftAcceleration = 1.0f;
        public float driveMaxSpeed = 1.0f;
        public float driftMaxSpeedAngle = 30.0f;

        public float tiltDegrees = 15.0f;
        public float movementTilt = 15.0f;
        public float bankTilt = 30.0f;

        public float forcePointScale = 1.0f;
        public float fullHoverAngle = 45.0f;
        public float minHoverAngle = 90.0f;
        public float minHoverRatio = 0.5f;
        public float maxVelocity = 10.0f;
        public float forceMagnitude = 1.0f;
        public float dragStartSpeed = 10.0f;
        public float dragCurveSpan = 10.0f;
        public float dragCurveForce = 1000.0f;

        public Transform tiltPivot;
        public Transform spinningPivot;
        public DiminishingReturnsScalar rotorRadiusExpansion;
        public AnimationCurve dragCurve;
        [System.NonSerialized]
        public float dragCurveSlope;//stores the slope of the curve, saving on calculations in the real time loop
        public int audioLevel;

        public DiminishingReturnsScalar hoverDiminishingReturns;
        public DiminishingReturnsScalar propDiminishingReturns;

        public RotorGraphics graphics;

        /// <summary>
        /// True only after the controller accepted the rotor; it stops Register and Unregister from
        /// doing the same work twice.
        /// </summary>
        bool _registerred;

        /// <summary>
        /// Speed bases are captured at the end of Start, after the fixed overrides, so every
        /// LevelUp multiplies from the same values rather than from an already scaled speed.
        /// </summary>
        float _initialStrafeMaxSpeed;
        float _initialDriveMaxSpeed;
        float _initialHeightMaxChangeSpeed;
        float _initialDragStartSpeed;
		[Svelto.IoC.Inject(true)]
        internal RotorController rotorController { private get; set; }
        internal RotorData rotorData { get; private set; }

        private void Awake()
        {
            T = GetComponent<Transform>();
            rotorData = new RotorData();
        }

        void Start()
        {
            Register();
            graphics.InitialiseRotorGraphics(T);

            // The slope is the incoming tangent of the curve's last key; an empty curve falls back
            // to a slope of 1.
            if (dragCurve.keys.Length > 0)
            {
                dragCurveSlope = dragCurve.keys[dragCurve.keys.Length - 1].inTangent;
            }
            else
            {
                dragCurveSlope = 1;
            }

            // These assignments replace whatever the inspector set, for every rotor regardless of
            // audioLevel.
            heightAcceleration = 8;
            heightMaxChangeSpeed = 7.5f;
            levelAcceleration = levelMaxRate = 160;
            bankTilt = 20;

            // Only values 1, 2 and 3 change the strafe and turn tuning; any other audioLevel keeps
            // the inspector values for those fields.
            switch (audioLevel)
            {
                case 1:
                    strafeAcceleration = 9f;
                    turnMaxRate = 160;
                    turnAcceleration = 150;
                    break;
                case 2:
                    strafeAcceleration = 9.5f;
                    turnMaxRate = 140;
                    turnAcceleration = 135;
                    break;
                case 3:
                    strafeAcceleration = 10.5f;
                    turnAcceleration = turnMaxRate = 120;
                    break;
            }

            // Must come after the overrides above, so the stored heightMaxChangeSpeed base is 7.5
            // rather than its inspector value.
            _initialStrafeMaxSpeed = strafeMaxSpeed;
            _initialDriveMaxSpeed = driveMaxSpeed;
            _initialHeightMaxChangeSpeed = heightMaxChangeSpeed;
            _initialDragStartSpeed = dragStartSpeed;
        }

        /// <summary>
        /// Multiplies each stored base by rotorTopSpeed, so a strafeMaxSpeed base of 1 with
        /// rotorTopSpeed 1.2 gives 1.2 however many times this runs. If called before Start, the
        /// bases are still zero and all four speeds become zero.
        /// </summary>
        public void LevelUp(OverclockerLevelData levelData)
        {
            strafeMaxSpeed = _initialStrafeMaxSpeed * levelData.rotorTopSpeed;
            driveMaxSpeed = _initialDriveMaxSpeed * levelData.rotorTopSpeed;
            heightMaxChangeSpeed = _initialHeightMaxChangeSpeed * levelData.rotorTopSpeed;
            dragStartSpeed = _initialDragStartSpeed * levelData.rotorTopSpeed;
        }


        void OnEnable()
        {
            graphics.OnEnable();
            // Unity calls OnEnable before Start, so registration can already happen here, and the
            // flag turns the second attempt in Start into a no-op.
            Register();
        }

        void OnDisable()
        {
            Unregister();
        }

        void Register()
        {
            if (rotorController != null && !_registerred)
            {
                // The flag takes the controller's answer, so a refused registration leaves it
                // false and the next OnEnable or Start tries again.
                this._registerred = rotorController.RegisterRotor(this);
            }
        }

        void Unregister()
        {
            if (rotorController != null && _registerred)
            {
                rotorController.UnregisterRotor(this);
                // Cleared so that a later re-enable registers the rotor again.
                _registerred = false;
            }
        }

        public Transform T { get; private set; }

        public bool isHidden { get; set; }

    }
}
