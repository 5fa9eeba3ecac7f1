/*
 * Holds tunable weapon timing and zoom values as serialized fields. The values in the initializers
 * are defaults, and a serialized instance in the Unity editor can override them.
 */
using System.Timers;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
    sealed class FireTimingData : MonoBehaviour
    {
        [Inject(true)]
        internal ZoomMode zoomMode { private get; set; }
        
        public void Start()
        {
            InitFireTimingVariables();
        }

        void InitFireTimingVariables()
        {

        }

        #region Group Fire Timers
        /// <summary>
        /// Five entries, decreasing from 0.5 to 0.2 as the index grows.
        /// </summary>
        [SerializeField]
        internal float[] groupFirePeriod = { 0.5f, 0.385f, 0.31f, 0.258f, 0.2f };

        #endregion Group Fire Timers

        #region Plasma Fire Timers
        /// <summary>
        /// Six entries, increasing from 2.0 to 7.08 as the index grows.
        /// </summary>
        [SerializeField]
        internal float[] plasmaFirePeriod = { 2.0f, 3.6f, 4.86f, 5.832f, 6.56f, 7.08f };
        
        [SerializeField]
        internal float plasmaFlamFirePeriod = 0.015f;
        #endregion Plasma Fire Timers

        #region Rail Fire Timers and related variables
        /// <summary>
        /// Six entries, as the inline comments label them. Only the first period differs from the
        /// rest, at 20 against 0.3.
        /// </summary>
        [SerializeField]
        internal float[] railFirePeriod = { /*initial period*/ 20.0f, /*level 2*/ 0.3f, /*level 3*/ 0.3f, /*level 4*/ 0.3f, /*level 5*/ 0.3f, /*level 6*/ 0.3f };
        [SerializeField]
        internal float[] railReloadDuration = { /*initial period*/ 8.0f,  /*level 2*/ 12.0f, /*level 3*/ 15.0f, /*level 4*/ 17.5f, /*level 5*/ 19.0f, /*level 6*/ 20.0f };
        [SerializeField]
        internal float railFireDelay = 0.5f;
        #endregion Rail Fire Timers and related variables

        [SerializeField]
        internal float accuracyNonRecoverTime = 0.2f;
        [SerializeField]
        internal float accuracyDecayTime = 0.1f;

        #region ZOOM VARIABLES
        /// <summary>
        /// Zoomed field-of-view values. Under a perspective camera a smaller value magnifies more,
        /// so 15 is the tightest of the three.
        /// </summary>
        [SerializeField]
        internal float laserCannonZoomedFoV = 60f; 
        [SerializeField]
        internal float plasmaCannonZoomedFoV = 45f; 
        [SerializeField]
        internal float railGunZoomedFov = 15f; 
        #endregion ZOOM VARIABLES
    }
}
