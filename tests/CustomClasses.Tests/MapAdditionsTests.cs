using System.Collections.Generic;
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Bundles add scenery to a map; the spawner builds the additions of the loaded level.
[Collection("EngineLoop")]
public class MapAdditionsTests
{
	class Factory : IGameObjectFactory
	{
		public readonly List<string> built = new List<string>();
		public void AddPrefab(GameObject prefab, string name, GameObject parent) { }
		public GameObject Build(string name) => null;
		public GameObject Build(GameObject prefab) { built.Add(prefab.name); return prefab; }
	}

	[Fact]
	public void TheLoadedMapGetsItsAdditionsAndHalloweenOnesOnlyInAHalloweenBattle()
	{
		SceneManager.LoadScene("RC_Test_Additions");
		EngineLoop.RunFrames(1);
		var pumpkins = new GameObject("pumpkins");
		var halloween = pumpkins.AddComponent<MapAdditionConditions>();
		halloween.conditions = "halloween";
		MapAdditions.RegisterAddition("RC_Test_Additions", null, new GameObject("rocks"));
		MapAdditions.RegisterAddition("RC_Test_Additions", halloween, pumpkins);
		MapAdditions.RegisterAddition("RC_Other_Map", null, new GameObject("trees"));
		var factory = new Factory();
		var container = new ContextContainer(new List<object>(), new CustomClasses.BaseContainerHooks());
		container.Bind<IGameObjectFactory>().AsInstance(factory);
		var spawner = container.Build<MapAdditionSpawner>();
		var spawned = new List<string>();
		spawner.OnAllMapAdditionsSpawned += spawned.Add;

		LobbyClientUnity.isHalloweenBattle = false;
		spawner.OnFrameworkInitialized();
		LobbyClientUnity.isHalloweenBattle = true;
		spawner.OnFrameworkInitialized();
		LobbyClientUnity.isHalloweenBattle = false;

		Assert.Equal(new[] { "rocks", "rocks", "pumpkins" }, factory.built);
		Assert.Equal(new[] { "RC_Test_Additions", "RC_Test_Additions" }, spawned);
	}
}
