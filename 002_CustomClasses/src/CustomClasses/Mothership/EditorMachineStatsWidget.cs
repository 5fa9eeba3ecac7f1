/*
 * HUD widget that shows cube count, health, shields, their sum and mass for the machine being
 * edited. Running totals start from the cubes already in the map and then follow add and remove
 * events; mass comes from center-of-mass updates. Every change only sets a dirty flag. LateTick
 * rebuilds the label text at most once per update interval. The widget also scales with screen
 * size, moves vertically on the garage screen, and destroys itself when the resolution changes.
 */
using Fabric;
using Framework.Tick;
using Svelto.IoC;
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;


namespace CustomClasses.Mothership
{
    internal class EditorMachineStatsWidget : HUDBehaviourBase, IInitialize, ILateTickable, IHUDScreenChangeListener, IHUDResolutionChangeListener
    {
        private class EditorMachineStatsData
        {
            public uint cubeCount = 0;
            public uint cpu = 0;
            public ulong totalHealth = 0;
            public ulong totalShields = 0;
            public float mass = 0;
        }

        [Inject(true)]
        internal CubeRatingData cubeRating { get; private set; }
        [Inject(true)]
        internal EditorMassUtility massUtil { get; private set; }
        [Inject(true)]
        internal IMachineMap machineMap { get; private set; }
        [Inject(true)]
        internal HUDEngine hudEngine { get; private set; }

        public Text label;
        public RectTransform movableRect;
        /// <summary>
        /// Added to the captured vertical position while the garage screen is active.
        /// </summary>
        public float garageVerticalOffset;

        public Vector2 referenceResolution = new Vector2(1920, 1080);
        /// <summary>
        /// x is the lowest and y the highest scale factor allowed.
        /// </summary>
        public Vector2 scaleRatioRange = new Vector2(0.1f, 1f);
        public RectTransform resolutionScaler;

        EditorMachineStatsData data = new EditorMachineStatsData();
        StringBuilder sb = new StringBuilder();

        bool _dirty = true;

        /// <summary>
        /// About 1/6 second, so the label changes at most roughly six times per second.
        /// </summary>
        const float UPDATE_INTERVAL = 0.16667f;

        float _nextUpdateTime = UPDATE_INTERVAL;

        float _originalVerticalPosition;
        Vector3 _resolutionScalerOriginalScale;


        void Awake()
        {
            CheckScreen();
            // Captured in Awake so the Start scaling always multiplies the scale set in the
            // editor, never an already scaled one.
            _resolutionScalerOriginalScale = resolutionScaler.localScale;
        }

        void Start()
        {
            UpdateResolutionScale();
        }

        void CheckScreen()
        {
            _originalVerticalPosition = movableRect.localPosition.y;
        }

        void UpdateResolutionScale()
        {
            // Example at 1280x720: ratioX = 0.667, ratioY = 720/1080 × 0.9 = 0.6, so the widget is
            // drawn at 0.6 of its original scale.
            float ratioX = Mathf.Clamp(Screen.width / referenceResolution.x, scaleRatioRange.x, scaleRatioRange.y);

            float ratioY = Mathf.Clamp(Screen.height / referenceResolution.y * 0.9f, scaleRatioRange.x, scaleRatioRange.y);

            float result = Mathf.Min(ratioX, ratioY);

            resolutionScaler.localScale = _resolutionScalerOriginalScale * result;
        }

        public override GuiScreens[] ScreenWhitelist => new GuiScreens[] { GuiScreens.None, GuiScreens.Chat, GuiScreens.Garage };

        public void OnGuiScreenChanged(GuiScreens activeScreen)
        {
            Vector3 newPos = movableRect.localPosition;

            if (activeScreen == GuiScreens.Garage)
            {
                newPos.y = _originalVerticalPosition + garageVerticalOffset;
            }
            else
            {
                newPos.y = _originalVerticalPosition;
            }

            movableRect.localPosition = newPos;
        }

        /// <summary>
        /// Resolution changes are not rescaled; the whole GameObject is destroyed.
        /// </summary>
        public void OnResolutionChanged(int width, int height)
        {
            Utility.Console.LogWarning($"Destroy old gameobject of {GetType()} [go: {gameObject.name}]");
            Destroy(gameObject);
        }

        public void OnDependenciesInjected()
        {
            massUtil.OnCenterOfMassUpdated += OnComUpdated;
            machineMap.OnAddCubeAt += OnCubeAdded;
            machineMap.OnRemoveCubeAt += OnCubeRemoved;

            // Replays cubes that already exist, so the totals start from the current machine and
            // not from zero.
            foreach (var cube in machineMap.GetAllInstantiatedCubes())
            {
                OnCubeAdded(cube.gridPos, cube);
            }

            OnComUpdated(massUtil.CenterOfMass, massUtil.Mass);
        }

        void OnDestroy()
        {
            massUtil.OnCenterOfMassUpdated -= OnComUpdated;
            machineMap.OnAddCubeAt -= OnCubeAdded;
            machineMap.OnRemoveCubeAt -= OnCubeRemoved;
        }

        void OnCubeAdded(Byte3 pos, MachineCell cell)
        {
            // Adapts map events to the InstantiatedCube overload through cell.info.
            OnCubeAdded(pos, cell.info);
        }

        void OnCubeAdded(Byte3 pos, InstantiatedCube cube)
        {
            data.cubeCount++;
            data.cpu += cube.persistentCubeData.cpuRating;

            // Pilot seats count toward cubes and CPU but not health or shields; removal applies
            // the same rule so the totals stay matched.
            if (!cubeRating.IsPilotSeat(cube.CubeType))
            {
                data.totalHealth += cube.persistentCubeData.health;
                data.totalShields += cube.persistentCubeData.shields;
            }

            SetDirty();
        }

        void OnCubeRemoved(Byte3 pos, MachineCell cell)
        {
            // Counts are unsigned, so each removal must follow a matching add or the value wraps
            // around.
            data.cubeCount--;
            data.cpu -= cell.info.persistentCubeData.cpuRating;

            if (!cubeRating.IsPilotSeat(cell.info.CubeType))
            {
                data.totalHealth -= cell.info.persistentCubeData.health;
                data.totalShields -= cell.info.persistentCubeData.shields;
            }

            SetDirty();
        }

        void OnComUpdated(Vector3 centerOfMass, float totalMass)
        {
            data.mass = totalMass;

            SetDirty();
        }

        void SetDirty(bool dirty = true)
        {
            _dirty = dirty;
        }

        public void LateTick(float deltaSec)
        {
            if (_dirty)
            {
                // While the interval has not passed, the flag stays set and the update is tried
                // again on a later tick.
                if (TimeC.timeSinceLevelLoad > _nextUpdateTime)
                {
                    UpdateLabel();
                    _nextUpdateTime = TimeC.timeSinceLevelLoad + UPDATE_INTERVAL;
                    SetDirty(false);
                }
            }
        }

        void UpdateLabel()
        {
            // Reuses one builder for each rebuild.
            sb.Length = 0;
            sb.Append("Cubes: ").Append(TextFormattingUtility.ToStringWithSpacing(data.cubeCount)).Append("\n");
            sb.Append("Health: ").Append(TextFormattingUtility.ToStringWithSpacing(data.totalHealth)).Append("\n");
            sb.Append("Shields: ").Append(TextFormattingUtility.ToStringWithSpacing(data.totalShields)).Append("\n");
            sb.Append("Shields + HP: ").Append(TextFormattingUtility.ToStringWithSpacing(data.totalHealth + data.totalShields)).Append("\n");
            // Mass is multiplied by 10 and shown with three decimals in invariant culture, e.g.
            // 12.5 becomes "125.000 kg".
            sb.Append("Mass: ").Append((data.mass * 10).ToString("F3", CultureInfo.InvariantCulture)).Append(" kg");

            label.text = sb.ToString();
        }


        void OnEnable()
        {
            // Ticks only while enabled; OnDisable removes it again.
            TickBehaviour.Instance.AddLate(this);
        }

        void OnDisable()
        {
            TickBehaviour.Instance.RemoveLate(this);
        }
    }
}
