using System;
using Svelto.Context;
using System.Collections.Generic;
using UnityEngine;

namespace CustomClasses
{
    /// <summary>
    /// Tints shield barricades, and on every map except RC_Planet_Mars_02 also objects named
    /// "Bridge_*", to the team of the nearest base. It runs once, after framework initialization.
    /// </summary>
    class MapObjectColouring : IWaitForFrameworkInitialization
    {
        /// <summary>
        /// See implementation. We need these because without them, all objects will not be colored since the base position is not exact.
        /// It will either be on the ground, or in the air.
        /// </summary>
        private readonly Dictionary<string, Dictionary<int, Vector3>> mapBaseOverrides = new Dictionary<string, Dictionary<int, Vector3>>()
        {
            { "RC_Planet_Mars_03", new Dictionary<int, Vector3>()
                {
                    { 0, new Vector3(200, 14.6627f, -125) },
                } 
            },
            { "RC_Planet_Neptune_01_CTF", new Dictionary<int, Vector3>()
                {
                    { 0, new Vector3(313.131f, 2.25f, -80.36f) },
                } 
            },
        };

        public void OnFrameworkInitialized()
        {
            // Despite the name, this flag is true on every level except RC_Planet_Mars_02. On that
            // level bridges are left untinted.
            bool isHarbor = LobbyClientUnity.levelToEnter != @"RC_Planet_Mars_02"; // Overlap issue

            // Locate bases
            var bases = UnityEngine.Object.FindObjectsOfType<TeamBaseBehaviour>();
            // With no bases there is nothing to measure against, so nothing is tinted.
            if (bases.Length == 0 ) return;

            // Locate objects
            var gos = new List<GameObject>();
            foreach (var go in UnityEngine.Object.FindObjectsOfType<GameObject>())
            {
                // The barricade name check ignores case, while the "Bridge_" prefix check is
                // case-sensitive.
                if (go.name.ToLower() == @"shield_barricade")
                {
                    gos.Add(go);
                } else if (isHarbor) {
                    if (go.name.StartsWith("Bridge_"))
                        gos.Add(go);
                }
            }

            // Colour each object by its closest base
            foreach (var _go in gos)
            {
                // Sentinel values. If no base yields a finite distance, team stays -1 and the
                // object is left untinted.
                float dist = float.MaxValue;
                int team = -1;

                // Find closest base
                for (int i = 0; i < bases.Length; i++)
                {
                    var _pos = bases[i].transform.position;
                    int _team = bases[i].teamId;

                    // Check overrides
                    if (mapBaseOverrides.ContainsKey(LobbyClientUnity.levelToEnter))
                    {
                        // On listed maps, a team's base position is replaced by a fixed point.
                        // Teams missing from the map's entry keep the real transform position.
                        var dict = mapBaseOverrides[LobbyClientUnity.levelToEnter];
                        if (dict.ContainsKey(_team)) _pos = dict[_team];
                    }


                    float _dist = Vector3.Distance(_go.transform.position, _pos);
                    // Strict less-than means that on a tie, the base found first keeps the object.
                    if (_dist < dist)
                    {
                        dist = _dist;
                        team = _team;
                    }
                }

                // Determine if this object is enemy controlled.
                if (team != -1)
                    TeamColourUtility.SetRobotTeamColors(!(team == LobbyClientUnity.GetMyTeam()), _go, team, forceUpdate:false,  visualsOnly:true);
            }
        }
    }
}
