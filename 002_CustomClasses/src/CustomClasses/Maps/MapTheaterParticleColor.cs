/*
 * On Awake, picks one start color and applies it to the listed particle systems, or to the one on
 * this object when the list is empty. The first level-name override wins, then the first entry
 * matching MapTheater.Theater, then a Mars entry as the fallback for other theaters.
 * MapTheater.Theater is read as it stands at Awake. If nothing matches, the component destroys
 * itself and leaves the particle colors unchanged.
 */
using UnityEngine;
using System;

namespace CustomClasses.Maps
{
    /// <summary>
    /// This script automatically sets the dust color if attached to a gameobject with a particle system.
    /// It is based off of the MapTheater script.
    /// </summary>
    public class MapTheaterParticleColor : MonoBehaviour
    {
        [Serializable]
        public class PerMapOverrides
        {
            public string map;
            public Color color;
        }

        [Serializable]
        public class ColorConfig
        {
            public MapTheaterEnum theater;
            public Color color;
        }

        public ColorConfig[] colors;
        public PerMapOverrides[] mapOverrides;
        public ParticleSystem[] systems;

        public void Awake()
        {
            // These early returns log a warning but keep the component; only the no-match path
            // below destroys it.
            if (colors == null || colors.Length == 0)
            {
                Utility.Console.LogWarning($"[{GetType()}] No colors in config on {gameObject.name}");
                return;
            }
            if (systems == null || systems.Length == 0)
            {
                var system = GetComponent<ParticleSystem>();
                if (system == null)
                {
                    Utility.Console.LogWarning($"[{GetType()}] No particle system found on {gameObject.name}");
                    return;
                }
                // Falls back to the single particle system on this object.
                systems = new[] { system };
            }
            foreach (var mapOverride in mapOverrides)
            {
                // Compared against the level name, so an override beats the theater setting.
                if (mapOverride.map == LobbyClientUnity.levelToEnter)
                {
                    SetColour(mapOverride.color);
                    return;
                }
            }
            foreach (var config in colors)
            {
                if (config.theater == MapTheater.Theater)
                {
                    SetColour(config.color);
                    return;
                }
            }
            // Apply Mars config to all theaters that don't have their own config
            if (MapTheater.Theater != MapTheaterEnum.Mars)
            {
                // E.g. a Neptune map with only a Mars entry gets the Mars color; a Mars map
                // without one gets nothing.
                foreach (var config in colors)
                {
                    if (config.theater == MapTheaterEnum.Mars)
                    {
                        SetColour(config.color);
                        return;
                    }
                }
            }
            // Removes only this component, not the GameObject or its particle systems.
            Destroy(this);
        }

        private void SetColour(Color color)
        {
            foreach (var system in systems)
                system.startColor = color;
        }
    }
}
