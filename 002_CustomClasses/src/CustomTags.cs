/*
 * Pairs a tag enum with a registry that maps GameObjects to those tags, storing each tag as a
 * short. TryGetTag reports None for an object never registered, and both Compare methods build on
 * it. Register uses Dictionary.Add, so registering the same object twice throws, while
 * unregistering an absent object does nothing. The static Instance is set after dependency
 * injection or framework initialization and cleared on framework destruction. AddHandler works
 * separately, attaching a CustomTag component rather than touching the map.
 */
using System.Collections.Generic;
using System.Linq;
using Svelto.Context;
using Svelto.IoC;
using UnityEngine;

public enum CustomTagEnum
{
    None,
    Rigidbody,
    HUDproxy,
    HUDPrefab,
    AiPlayerPrefab,
    IITarget,
    IgnoreAI,
    CoreSlowBlock,
    TerrainSlowBlock,
    EnemyBase,
    EnemyBaseInert,
    AllyBase,
    AllyBaseInert,
    ShieldDome,
    Pickup,
    AutoAggroShootable,
    AiDroneTarget,
    AiCoreSlowDisabledMarker,
    Unknown,
    Consoles,
    DontTeamColor = 16,
    MetalCollisionAudio = 316,
    MetalCollisionAudioAndHitParticle = 317,
    CustomCubeGameObject = 1024,
    UseGoldWeaponEffects = 1200,
    AprilFoolsWeaponPlasmaTX2 = 4097,
}

internal class CustomTags : IWaitForFrameworkInitialization, IInitialize, IWaitForFrameworkDestruction
{
    public static CustomTags Instance { get; private set; }

    public void OnDependenciesInjected()
    {
        Instance = this;
    }

    internal static void AddHandler(GameObject gameObject, CustomTagEnum tag)
    {
        gameObject.AddComponent<CustomTag>().Tag = tag;
    }

    private readonly Dictionary<GameObject, short> _dict = new Dictionary<GameObject, short>();
    internal void Register(GameObject obj, CustomTagEnum tag)
    {
        // Every enum value fits in a short; the largest, 4097, is well below 32767.
        _dict.Add(obj, (short)tag);
    }

    internal void Unregister(GameObject obj)
    {
        _dict.Remove(obj);
    }

    internal bool TryGetTag(GameObject obj, out CustomTagEnum tag)
    {
        bool ret;
        ret = _dict.TryGetValue(obj, out var gotValue);
        if (ret)
            tag = (CustomTagEnum)gotValue;
        else
            tag = CustomTagEnum.None;

        return ret;
    }

    internal bool CompareTag(GameObject obj, CustomTagEnum testedTag)
    {
        return TryGetTag(obj, out var actualTag) && (testedTag == actualTag);
    }

    /// <summary>
    /// An empty tag list gives false, even for a registered object.
    /// </summary>
    internal bool CompareTags(GameObject obj, params CustomTagEnum[] tags)
    {
        return TryGetTag(obj, out var actualTag) && tags.Contains(actualTag);
    }

    public void OnFrameworkInitialized()
    {
        Instance = this;
    }

    public void OnFrameworkDestroyed()
    {
        Instance = null;
    }
}
