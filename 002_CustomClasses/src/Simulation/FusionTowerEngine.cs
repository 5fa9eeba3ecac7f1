/*
 * Manages fusion tower visuals. It receives FusionTowerData components and, once each reports
 * ready, hides its four tower objects. When TowerBuilt is called, it raises OnFusionTowerSpawnedIn
 * with the position as an int and attaches a tower effect prefab to the new machine. Inject must
 * supply the game object factory before any TowerBuilt call.
 */
using System;
using Framework.ES;
using Svelto.IoC;
using UnityEngine;

namespace Simulation
{
    sealed class FusionTowerEngine : IEngine
    {
        const string PREFAB_NAME = "FusionTower_Effect";

        public event Action<int> OnFusionTowerSpawnedIn = delegate { };

        IGameObjectFactory _gameObjectFactory;

        public System.Type[] AcceptedComponents()
        {
            return new System.Type[] { typeof(FusionTowerData) };
        }

        public void Inject(IGameObjectFactory factory)
        {
            _gameObjectFactory = factory;
        }

        public void Add(IComponent component)
        {
            if (component is FusionTowerData)
            {
                var towerData = component as FusionTowerData;
                // The hiding waits for the data's OnReady callback rather than happening here in
                // Add.
                towerData.OnReady += RegisterTowers;
            }
        }

        private void RegisterTowers(IComponent component)
        {
            var towerData = component as FusionTowerData;
            towerData.topTower.gameObject.SetActive(false);
            towerData.rightTower.gameObject.SetActive(false);
            towerData.botTower.gameObject.SetActive(false);
            towerData.leftTower.gameObject.SetActive(false);
        }

        public void Remove(IComponent component)
        {
        }

        public void TowerBuilt(FusionTowerPosition position, PreloadedMachine preloadedMachine)
        {
            OnFusionTowerSpawnedIn((int)position);
            // The effect is attached to the transform of the machine's first rigidbody entry.
            InstantiateAndAddTowerEffect(preloadedMachine.rbData[0].rigidBody.transform);
        }

        private void InstantiateAndAddTowerEffect(Transform towerRoot)
        {
            try
            {
                var effectInstance = _gameObjectFactory.Build(PREFAB_NAME);
                var t = effectInstance.transform;
                // Assigning parent keeps the world position. The lines below then replace it with
                // either the CubeCentrePosition's position or the parent's origin.
                t.parent = towerRoot;
                t.localRotation = Quaternion.identity;
                var centerOfMass = towerRoot.GetComponentInChildren<CubeCentrePosition>();
                if (centerOfMass != null)
                {
                    t.position = centerOfMass.transform.position;
                }
                else
                {
                    t.localPosition = Vector3.zero;
                }
            }
            catch (Exception e)
            {
                // A failure while building or placing the effect is only logged, and by then the
                // spawn event above has already been raised.
                Debug.LogException(e);
            }
        }
    }
}
