/*
 * Once the framework has finished initializing, this finds the map additions registered for the
 * loaded level and builds each one through the injected factory. It then raises
 * OnAllMapAdditionsSpawned with the level name.
 */
using System;
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;

internal class MapAdditionSpawner : IWaitForFrameworkInitialization {
    public event OnMapAdditionsSpawned OnAllMapAdditionsSpawned;

    [Inject(true)]
    private IGameObjectFactory gameObjectFactory { get; set; }

    public void OnFrameworkInitialized() {
        var levelName = Application.loadedLevelName;
        Utility.Console.SystemLog("Loaded level: " + levelName);
        var additions = MapAdditions.GetAdditions(levelName);

        if (additions != null) {
            foreach (var additionPrefab in additions) {
                var go = gameObjectFactory.Build(additionPrefab);
            }
        }

        // Exceptions from event handlers are logged, not rethrown, so a failing subscriber cannot
        // escape OnFrameworkInitialized.
        try {
            OnAllMapAdditionsSpawned?.Invoke(levelName);
        } catch (Exception e) {
            Utility.Console.LogError(e);
        }
    }
}
