/*
 * Attaches AI behaviour to machine objects and tracks which AI minds are in play. Both public
 * AddAgent overloads feed a private one. It adds an AIMind and a RemoveAIAfterDelay component to
 * the object, copies speed, size, shooting and lifetime settings onto them, and links the remover
 * to the mind. A separate list of registered minds backs the active count, the index lookup and
 * unregistration, which also runs a command for the mind's aiIndex. Registered paths supply random
 * spawn nodes, and static helpers find the ancestor of a transform that owns an AIMind.
 */
using System.Collections.Generic;
using Svelto.DataStructures;
using UnityEngine;
using Svelto.IoC;
using Svelto.Command;

namespace Simulation
{
    sealed class AIManager
    {
        private List<AIMind> _AIEntities = new List<AIMind>();
        public int NumberActiveMachines
        {
            get
            {
                return _AIEntities.Count;
            }
        }

		List<PathController> _paths = new List<PathController>();


        [Inject]
        public IMonoBehaviourFactory monoBehaviourFactory { private get; set; }

        [Inject]
        public ICommandFactory commandFactory { private get; set; }

        [Inject]
        public NetworkMachineManager machineManager { private get; set; }

        /// <summary>
        /// Copies every tuning value from an existing mind onto the new one, so only the team and
        /// robot class differ.
        /// </summary>
        public AIMind AddAgent(GameObject obj, InstantiatedCube drivingSeat, FasterList<Transform> allCubes,  AIMind origAI, int aiTeam, RobotClass roboClass)
        {

            AIMind mind = AddAgent(obj, drivingSeat, allCubes, origAI.maxSpeed, origAI.maxTurningSpeed, origAI.largeMachine, origAI.shootingInfo, origAI.totalLifeTime,origAI.respawnAfterStuck,origAI.respawnDistance, aiTeam, roboClass);
            return mind;
        }

        /// <summary>
        /// Speed, turning, size, shooting and class come from the AIBot data, while the lifetime
        /// and respawn timings come from the caller.
        /// </summary>
        public AIMind AddAgent(GameObject obj, InstantiatedCube drivingSeat, FasterList<Transform> allCubes, AIBot bot, float lifeTime, float respawnTime, float respawnDistance, int aiTeam)
        {
            
            AIMind mind =  AddAgent(obj, drivingSeat, allCubes, bot.MaxSafeSpeed, bot.MaxTurningSpeed, bot.LargeMachine, bot.ShootingInfo, lifeTime, respawnTime, respawnDistance, aiTeam, bot.robotClass);
            return mind;
        }

        AIMind AddAgent(GameObject obj, InstantiatedCube drivingSeat, FasterList<Transform> allCubes, float maxSpeed, float maxTurning, bool large, AIShootingInfo shootingInfo, float lifeTime, float respawnTime, float respawnDistance, int aiTeam, RobotClass roboClass)
        {
            AIMind mind = monoBehaviourFactory.Build<AIMind>(() => { return obj.AddComponent<AIMind>(); });
            mind.Initialise(drivingSeat, allCubes, aiTeam, roboClass);
            mind.maxSpeed = maxSpeed;
            mind.maxTurningSpeed = maxTurning;
            mind.largeMachine = large;
            mind.totalLifeTime = lifeTime;
            mind.respawnAfterStuck = respawnTime;
            mind.respawnDistance = respawnDistance;
            mind.shootingInfo = shootingInfo;

            // The remover gets the same lifetime and respawn values as the mind, plus a reference
            // to that mind.
            RemoveAIAfterDelay remove = monoBehaviourFactory.Build<RemoveAIAfterDelay>(() => { return obj.AddComponent<RemoveAIAfterDelay>(); });
            remove.totalLifeTime = lifeTime;
            remove.respawnAfterStuck = respawnTime;
            remove.respawnDistance = respawnDistance;
            remove.mind = mind;

            return mind;
        }


        public void RemoveAI(AIMind aiMind)
        {
            UnRegisterAIMind(aiMind);
        }

        /// <summary>
        /// Duplicates are not rejected, and each UnRegisterAIMind call removes only one occurrence.
        /// </summary>
        public void RegisterAIMind(AIMind mind)
        {
            _AIEntities.Add(mind);
        }

        public void UnRegisterAIMind(AIMind mind)
        {
            // The command runs only when the mind is still in the list, so a second unregister of
            // the same mind does nothing.
            if (_AIEntities.Contains(mind))
            {

                _AIEntities.Remove(mind);
                UnregisterAIMachineCommand command = commandFactory.Build<UnregisterAIMachineCommand>(mind.aiIndex);
                command.Execute() ;
            }
        }

        public bool IsAIInPlay(int index)
        {
            foreach (AIMind mind in _AIEntities)
            {
                if (mind.aiIndex == index)
                {
                    return true;
                }
            }
            return false;
        }

		public void RegisterPath(PathController path)
		{
			_paths.Add(path);
		}

		/// <summary>
		/// Keeps only paths whose IsLargePath matches the request, picks one of them at random,
		/// then picks a random node on it. The integer Random.Range leaves out its upper bound, so
		/// every path and node can be chosen. Returns null when no path matches.
		/// </summary>
		public PathNode GetAvailableSpawnPoint(bool isLargeMachine)
		{
			List<PathController> available = new List<PathController>();
			available.AddRange(_paths);

			foreach (var path in _paths)
			{
				if (isLargeMachine != path.IsLargePath && available.Contains(path))
				{
					available.Remove(path);
				}
			}

			if (available.Count > 0)
			{
				int spawnIndex = Random.Range(0, available.Count);
				PathController chosenPath = available[spawnIndex];
				int nodeIndex = Random.Range(0, chosenPath.nodes.Length);

				return chosenPath.nodes[nodeIndex];
			}

			return null;
		}

        public static bool IsAICube(Transform cube)
        {
            Transform ancestor = GetAIAncestor(cube);
            return (ancestor != null);
        }

        /// <summary>
        /// Walks up from t itself through its parents and returns the first transform that carries
        /// an AIMind, or null once it passes the root.
        /// </summary>
        public static Transform GetAIAncestor(Transform t)
        {
            while (t != null)
            {
                AIMind ancestorAI = t.GetComponent<AIMind>() as AIMind;

                if (ancestorAI != null)
                {
                    return t;
                }

                t = t.parent;
            }

            return null;
        }
    }

}
