/*
 * Builds and owns the scene visual for one spawned power-up. It resolves the prefab name, loads it
 * from the DynamicEntities_PowerUps bundle, instantiates it through the factory, then places and
 * scales it and scales its particles. Colour, light size and symbol mesh go through PowerUpVisual.
 * A failure at any of these steps is logged, and the instance still exists without that part.
 * PowerUpManager calls OnTick every tick and Despawn when the instance is removed.
 */
using UnityEngine;
using Svelto.IoC;
using Utility;

namespace CustomClasses.PowerUps
{
    internal class PowerUpInstance
    {
        public readonly Vector3 position;
        public readonly PowerUpDefinition definition;

        /// <summary>
        /// Stays null when no prefab could be loaded or built.
        /// </summary>
        private GameObject _visualGobj;

        public PowerUpInstance(PowerUpSpawnData spawnData, PowerUpDefinition definition, IGameObjectFactory factory)
        {
            this.definition = definition;

            string prefabName = definition.powerUpPrefabName;
            // An empty or "default" name selects the base prefab "PowerUpVisual".
            if (string.IsNullOrEmpty(prefabName) || prefabName == "default") { prefabName = "PowerUpVisual"; }
            // A leading underscore marks a variant suffix; "_Big" becomes "PowerUpVisual_Big".
            if (prefabName.StartsWith("_")) { prefabName = "PowerUpVisual" + prefabName; }
            GameObject prefab = null;
            if (!string.IsNullOrEmpty(prefabName))
            {
                prefab = AssetBundleContainer.LoadGameObject(prefabName, "DynamicEntities_PowerUps");
                if (prefab != null)
                {
                    // The loaded asset is only the template; from here, prefab refers to the scene
                    // instance returned by the factory.
                    prefab = factory.Build(prefab);
                }
            }

            if (prefab != null)
            {
                // The visual is raised by visualUpOffset, while the position field keeps the
                // unraised spawn point.
                prefab.transform.position = spawnData.position + new Vector3(0f, spawnData.visualUpOffset, 0f);
                prefab.transform.eulerAngles = spawnData.eulerRotation;
                // This multiplies the prefab's own scale, so size 1 keeps it unchanged.
                prefab.transform.localScale *= spawnData.size;
                _visualGobj = prefab;

                foreach (ParticleSystem particleSys in prefab.GetComponentsInChildren<ParticleSystem>())
                {
                    // Sizes of 0.9 and above scale particles directly; smaller sizes are squared
                    // and clamped to at least 0.25. For example, 0.8 gives 0.64, 0.4 gives 0.16
                    // and then 0.25, and 0.2 also gives 0.25.
                    float particleScale = spawnData.size;
                    if (particleScale < 0.9f)
                    {
                        particleScale *= particleScale;
                        particleScale = Mathf.Clamp(particleScale, 0.25f, spawnData.size);
                    }
                    particleSys.startSize *= particleScale;
                }

                var powerUpVisual = _visualGobj.GetComponent<PowerUpVisual>();
                if (powerUpVisual != null)
                {
                    powerUpVisual.SetColor(definition.color, definition.particleColor);
                    powerUpVisual.SetLightSize(spawnData.size);

                    try
                    {
                        // The symbol mesh is looked up by name in a container object from the same
                        // bundle; any exception here, such as a missing container, is logged and
                        // the visual is kept without a symbol.
                        GameObject assetContOb = AssetBundleContainer.LoadGameObject("SymbolMeshContainer", "DynamicEntities_PowerUps");
                        var c = assetContOb.GetComponent<UnityObjectContainer>();

                        Mesh symbolMesh = c.GetByName<Mesh>(definition.symbolMeshName);
                        if (symbolMesh == null)
                        {
                            Console.LogWarning("Mesh " + definition.symbolMeshName + " not found in DynamicEntities_PowerUps");
                        }
                        else
                        {
                            powerUpVisual.SetSymbolMesh(symbolMesh);
                        }
                    }
                    catch (System.Exception e)
                    {
                        Console.LogError(new System.Exception("Failed to set power up symbol mesh", e));
                    }
                }
                else
                {
                    Console.LogWarning(string.Format("PowerUpVisual behaviour not found on {0}, prefab: {1}", spawnData.instanceId, definition.powerUpPrefabName));
                }
            }
            else
            {
                Console.LogWarning(string.Format("Power up {0} spawned without visual", spawnData.instanceId));
            }

            // Recorded whether or not a visual was created.
            this.position = spawnData.position;
        }

        /// <summary>
        /// Per-tick hook called by PowerUpManager.Tick for every live instance.
        /// </summary>
        internal void OnTick(float deltaTime)
        { }

        internal void Despawn()
        {
            Object.Destroy(_visualGobj);
            _visualGobj = null;
        }
    }
}
