using System;
using UnityEngine;

namespace Simulation
{
    /// <summary>
    /// Defines the cube health related stats to be used with a beam
    /// </summary>
    [System.Serializable]
    public sealed class BeamStats
    {
        #region Public Members

        /// <summary>
        /// Values saved on a serialized instance replace these defaults.
        /// </summary>
        public int damagePerSecond = 50;
        public int healPerSecond = 50;

        #endregion
    }
}
