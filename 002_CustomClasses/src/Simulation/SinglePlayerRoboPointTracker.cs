/*
 * Turns cubes destroyed by the local player on machines outside their team into robo points,
 * raised as an int through OnEarnedRoboPointsSinglePlayer. The per-cube destroyed awards are float
 * values. They are summed and rounded up once per destruction event.
 */
using System;
using Svelto.Context;
using Svelto.IoC;

namespace Simulation
{
	internal sealed class SinglePlayerRoboPointTracker : IWaitForFrameworkDestruction, IInitialize
	{
		public event Action<int> OnEarnedRoboPointsSinglePlayer = delegate {};

		[Inject(true)]
		internal DestructionReporter destructionReporter { private get; set; }
		
		[Inject(true)]
		internal PlayerTeamsContainer playerTeamsContainer { private get; set; }
		
		[Inject(true)]
		internal CubeRatingData cubeRating { private get; set; }

		public void OnDependenciesInjected()
		{
			destructionReporter.OnPlayerCubesDestroyed += HandleOnPlayerCubesDestroyed;
		}

		public void OnFrameworkDestroyed()
		{
			destructionReporter.OnPlayerCubesDestroyed -= HandleOnPlayerCubesDestroyed;
		}

		void HandleOnPlayerCubesDestroyed(int shooterId, int hitPlayerId, Svelto.DataStructures.FasterList<InstantiatedCube> cubeInstances, bool arg4)
		{
			// Both checks must pass: IsMe accepts the shooter, and the hit player is not on my
			// team. Destroying cubes on a teammate's machine earns nothing.
			if (playerTeamsContainer.IsMe(shooterId, TargetType.Player) && !playerTeamsContainer.IsOnMyTeam(TargetType.Player, hitPlayerId))
			{
				uint numCpu = GetCubesPoints(cubeInstances);
				OnEarnedRoboPointsSinglePlayer((int) numCpu);
			}
		}
		
		
		uint GetCubesPoints(Svelto.DataStructures.FasterList<InstantiatedCube> cubeInstances)
		{
			float points = 0;
			for (int i = 0; i < cubeInstances.Count; i++)
			{
				InstantiatedCube instantiatedCube = cubeInstances[i];
				points += cubeRating.GetCubeDestroyedAward(instantiatedCube.persistentCubeData.cubeType);                
			}
			// Rounding applies once to the whole sum. For example, awards of 0.4 and 0.4 total
			// 0.8, which becomes 1 rather than 2. An empty list gives 0.
			return (uint) System.Math.Ceiling(points);
		}
	}
}
