/*
 * Spawns pooled hit effects whose size depends on protonivity. On framework initialization, it
 * stores itself as the static instance, loads three small and three powerful effect prefabs from
 * the eff bundle, and preallocates pooled copies of each. The static TrySpawn forwards to that
 * instance and returns null before initialization and again after destruction.
 */
using System;
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;

internal class ProtonivityHitEffects : IWaitForFrameworkInitialization, IWaitForFrameworkDestruction {
    private static ProtonivityHitEffects _inst;

    private GameObject[] _smallEffects;
    private GameObject[] _powerfulEffects;

    private ComponentCache _cache = new(ComponentCacheType.GetComponent);

    [Inject(true)]
    private GameObjectPool pool { get; set; }

    [Inject(true)]
    private IMonoBehaviourFactory mbFactory { get; set; }

    public void OnFrameworkInitialized() {
        _inst = this;

        _smallEffects = new GameObject[3];
        _smallEffects[0] = AssetBundleContainer.LoadGameObject("SMG_Protonivity_HitSmall", "eff");
        _smallEffects[1] = AssetBundleContainer.LoadGameObject("SMG_Protonivity_HitMed", "eff");
        _smallEffects[2] = AssetBundleContainer.LoadGameObject("SMG_Protonivity_HitLarge", "eff");

        _powerfulEffects = new GameObject[3];
        _powerfulEffects[0] = AssetBundleContainer.LoadGameObject("Protonivity_HitSmall", "eff");
        _powerfulEffects[1] = AssetBundleContainer.LoadGameObject("Protonivity_HitMed", "eff");
        _powerfulEffects[2] = AssetBundleContainer.LoadGameObject("Protonivity_HitLarge", "eff");

        foreach (var go in _smallEffects) {
            // InitiateEffect is passed as the pool's setup callback, so pooled copies carry the
            // recycle and effect behaviours. Powerful prefabs below get 12 copies instead of 16.
            pool.Preallocate(go, 16, InitiateEffect);
        }

        foreach (var go in _powerfulEffects) {
            pool.Preallocate(go, 12, InitiateEffect);
        }
    }

    public static GameObject TrySpawn(ProtonivityHitType type, float protonivity, int team, Vector3 position, Quaternion rotation) {
        if (_inst == null) {
            return default;
        }

        return _inst.Internal_TrySpawn(type, protonivity, team, position, rotation);
    }

    private GameObject Internal_TrySpawn(ProtonivityHitType type, float protonivity, int team, Vector3 position, Quaternion rotation) {
        try {
            GameObject[] effects;

            // Any hit type other than the default value selects the powerful set.
            if (type != default(ProtonivityHitType)) {
                effects = _powerfulEffects;
            } else {
                effects = _smallEffects;
            }

            // Maps protonivity to a tier in half-unit steps. Below 1.5 the index is negative and
            // nothing spawns; 1.5 up to 2 gives 0, 2 up to 2.5 gives 1, and higher values are
            // clamped to the last index. Example: 2.2 gives floor(0.7 * 2) = 1, the medium effect.
            var index = Mathf.FloorToInt((protonivity - 1.5f) * 2);
            if (index < 0) {
                return default;
            }

            index = Mathf.Min(index, effects.Length - 1);

            var effect = pool.Use(effects[index], null, InitiateEffect);
            // Needed because InitiateEffect leaves set-up copies inactive.
            effect.SetActive(true);
            // Finds the ProtonivityHitEffectBehaviour that InitiateEffect added to this object.
            var particle = _cache.Get<CustomClasses.ProtonivityHitEffectBehaviour>(effect);
            particle.T.position = position;
            particle.T.rotation = rotation;
            particle.Paint(team);

            return effect;

        } catch (Exception e) {
            Utility.Console.LogError(e);
            return default;
        }
    }

    /// <summary>
    /// Setup for a pooled copy: adds auto-recycling bound to this pool, adds the effect behaviour
    /// and passes it to mbFactory.Build, then deactivates the object so it waits in the pool.
    /// </summary>
    private void InitiateEffect(GameObject obj) {
        var autoCleanup = obj.AddComponent<AutoRecycleBehaviour>();
        autoCleanup.SetPool(pool);

        var particle = obj.AddComponent<CustomClasses.ProtonivityHitEffectBehaviour>();
        mbFactory.Build(particle);

        obj.SetActive(false);
    }

    /// <summary>
    /// Clearing the static instance makes TrySpawn return null from now on.
    /// </summary>
    public void OnFrameworkDestroyed() {
        _inst = null;
    }
}
