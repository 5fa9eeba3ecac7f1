/*
 * Registry of addition root objects per map id, each paired with optional conditions. GetAdditions
 * returns the map's roots whose conditions are null or whose IsAllowed returns true.
 */
using UnityEngine;
using System.Collections.Generic;

internal static class MapAdditions {
    private static Dictionary<string, List<GameObject>> _additionRootsDict = new();
    private static Dictionary<GameObject, MapAdditionConditions> _conditionsDict = new();

    internal static void RegisterAddition(string mapId, MapAdditionConditions conditions, GameObject additionRoot) {
        // Roots for one map accumulate in registration order. Registering the same root twice puts
        // it in the list twice.
        if (_additionRootsDict.TryGetValue(mapId, out var roots)) {
            roots.Add(additionRoot);
        } else {
            _additionRootsDict.Add(mapId, new List<GameObject>() { additionRoot });
        }

        // The last registration wins: these conditions apply to every occurrence of this root in
        // any map's list.
        _conditionsDict[additionRoot] = conditions;
    }

    internal static List<GameObject> GetAdditions(string mapId) {
        if (_additionRootsDict.TryGetValue(mapId, out var roots)) {
            var retList = new List<GameObject>();

            foreach (var r in roots) {
                var conditions = _conditionsDict[r];
                if (conditions == null) {
                    retList.Add(r);
                } else {
                    if (conditions.IsAllowed()) {
                        retList.Add(r);
                    }
                }
            }

            return retList;

        } else {
            // An unknown map id gives an empty list, never null.
            return new List<GameObject>(0);
        }
    }
}
