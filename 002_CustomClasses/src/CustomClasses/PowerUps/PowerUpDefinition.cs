/*
 * Data for one power-up type as decoded by PowerUpDatabaseDependency; only the id is fixed at
 * construction.
 */
using UnityEngine;

namespace CustomClasses.PowerUps
{
    internal class PowerUpDefinition
    {
        public readonly uint id;
        public string displayName;
        public string powerUpPrefabName;
        public string symbolMeshName;
        public Color color;
        public Color particleColor;
        /// <summary>
        /// Default audio id, replaced when the database is deserialised.
        /// </summary>
        public int audioEventId = 63;

        public PowerUpDefinition(uint id)
        {
            this.id = id;
        }
    }
}
