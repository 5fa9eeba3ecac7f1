/*
 * Constructing a MapTheater works out the current map's theater and stores it in the static
 * Theater property for other code to read. The mothership game state comes first, then a
 * CustomMapStarter found in the scene, then two named Neptune levels; anything else is treated as
 * Mars.
 */
using System;
using UnityEngine;

namespace CustomClasses.Maps
{
    /// <summary>
    /// Stores what theater the current map belongs to
    /// If it's a Custom Map, then it's based off of the CustomMapStarter Script
    /// </summary>
    public class MapTheater
    {
        /// <summary>
        /// Static, so it keeps the last submitted value until another instance is constructed;
        /// before that it reads Mothership.
        /// </summary>
        public static MapTheaterEnum Theater {get;private set;} = MapTheaterEnum.Mothership;

        public MapTheater()
        {
            if (WorldSwitching.GetGameState() == GameState.Mothership)
            {
                Submit(MapTheaterEnum.Mothership);
                return;
            }
            // A custom map's own starter setting takes precedence over the level-name check.
            var customMapStarter = UnityEngine.Object.FindObjectOfType<CustomMapStarter>();
            if (customMapStarter != null)
            {
                Submit(customMapStarter.theater);
                return;
            }

            string levelName = LobbyClientUnity.levelToEnter;
            if (levelName == "RC_Planet_Neptune_01_CTF" || levelName == "RC_Planet_Neptune_02_CTF")
            {
                Submit(MapTheaterEnum.Neptune);
                return;
            }

            Submit(MapTheaterEnum.Mars);
        }

        internal void Submit(MapTheaterEnum theater)
        {
            Utility.Console.Log($"Submitted map theater: {theater} (id {(int)theater})");
            Theater = theater;
        }
    }
}
