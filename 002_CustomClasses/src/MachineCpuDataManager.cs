using System;
using Svelto.Context;
using Svelto.IoC;

/// <summary>
/// Works out the CPU of each robot as it spawns in (the sum of its cubes' CPU ratings) and
/// announces it with the player and machine ids.
/// </summary>
internal sealed class MachineCpuDataManager : IInitialize, IWaitForFrameworkDestruction
{
	public event Action<int, int, uint> OnMachineCpuInitialized = delegate { };

	[Inject(true)] internal MachineSpawnDispatcher spawnDispatcher { private get; set; }
	[Inject(true)] internal CubeRatingData cubeRatingData { private get; set; }

	public void OnDependenciesInjected()
	{
		spawnDispatcher.onSpawnedIn += HandleOnSpawnedIn;
	}

	public void OnFrameworkDestroyed()
	{
		spawnDispatcher.onSpawnedIn -= HandleOnSpawnedIn;
	}

	void HandleOnSpawnedIn(SpawnInParamaters data)
	{
		uint cpu = 0;
		foreach (InstantiatedCube cube in data.preloadedMachine.machineMap.GetAllInstantiatedCubes())
			cpu += cubeRatingData.GetCubeCPURating(cube.persistentCubeData.cubeType);

		OnMachineCpuInitialized(data.playerId, data.machineId, cpu);
	}
}
