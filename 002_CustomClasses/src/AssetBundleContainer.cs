/*
 * Keeps a process-wide registry of loaded asset bundles under registration names, plus a shader
 * table, and loads typed assets out of them. HandleLoadedBundle receives each bundle as it loads
 * and raises OnBundleLoaded. It then routes the bundle by its bundleinfo object if it has one, and
 * otherwise by matching the bundle's name against a fixed table of known names. Routing ends in
 * AddBundle, in a side registry (audio, map additions, custom cubes, UI atlases), or in both. The
 * Load* helpers and GetBundle read the same static dictionary, so an asset can only be loaded
 * after its bundle has been registered under the name being asked for.
 */
using System;
using System.Collections.Generic;
using CustomClasses;
using CustomClasses.Audio;
using CustomClasses.UI;
using UnityEngine;
using Console = Utility.Console;
using Object = UnityEngine.Object;

internal static class AssetBundleContainer
{
    /// <summary>
    /// Raised first for every bundle handed to HandleLoadedBundle, with the name it arrived under,
    /// whether or not it is later registered; an exception from a handler is logged and processing
    /// continues.
    /// </summary>
    internal static event Action<string, AssetBundle> OnBundleLoaded;
    /// <summary>
    /// Raised only when AddBundle stores a name not yet present, once per name, so a bundle
    /// registered under two aliases raises it twice with the same bundle.
    /// </summary>
    internal static event Action<string, AssetBundle> OnBundleAdded;

    /// <summary>
    /// Filled only from the allshaders bundle and read by GetShader; when names collide, the first
    /// shader is kept.
    /// </summary>
    private static Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
    /// <summary>
    /// Several names may point at one bundle, and nothing here removes entries, so a name keeps the
    /// first bundle added under it.
    /// </summary>
    internal static Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

    /// <summary>
    /// The OnBundleLoaded listeners and FixMaterialShadersInBundle run before any routing, and each
    /// is wrapped so that a throw in either cannot stop the bundle from being registered.
    /// </summary>
    internal static void HandleLoadedBundle(string name, AssetBundle bundle)
    {
        try
        {
            OnBundleLoaded?.Invoke(name, bundle);
        }
        catch (Exception e)
        {
            Console.LogError(e);
        }

        try
        {
            FixMaterialShadersInBundle(bundle);
        }
        catch (Exception e)
        {
            Console.LogError(e);
        }

        // The audiobundleinfo object is only tried when bundleinfo is absent or not a GameObject,
        // since the as-cast then yields null.
        GameObject bundleInfoObject = bundle.Load("bundleinfo", typeof(GameObject)) as GameObject ??
            bundle.Load("audiobundleinfo", typeof(GameObject)) as GameObject;

        if (bundleInfoObject != null)
        {
            var bundleInfo = bundleInfoObject.GetComponent<BundleInfo>();

            // Audio bundles are registered with FabricAudioRegistry and, with no return here, also
            // fall through to AddBundle below.
            if (bundleInfo is AudioBundleInfo)
            {
                var aBundleInfo = bundleInfo as AudioBundleInfo;
                FabricAudioRegistry.RegisterBundle(aBundleInfo);

			}
            else if (bundleInfo.isMapAddition)
            {
                var conditions = bundleInfoObject.GetComponent<MapAdditionConditions>();
                MapAdditions.RegisterAddition(bundleInfo.registerBundleAs, conditions, bundle.Load("Root", typeof(GameObject)) as GameObject);
                return;
            }

			// The registration name comes from the BundleInfo, not from the name argument, and
			// returning here skips the name table.
			AddBundle(bundleInfo.GetRegistrationName(), bundle, bundleInfo);
			return;
        }

        // Reached only for bundles without a bundleinfo object. Matching is exact and
        // case-sensitive on the whole string; a name not listed is dropped without logging, having
        // only raised OnBundleLoaded.
        switch (name)
        {
            case "65fc36a29eabb704aa779066072896e2DataSource_prefab":
                AddBundle("DataSource", bundle);
                break;
            case "c47535d9a1a425d4d81b8a352ac5ac9bAudio_Fabric_PLAY_prefab":
                AddBundle("AudioPlay", bundle);
                break;
            case "02dc92b9ceec7bc4d8d0d4492953f19dDynamicPrefabsMP_prefab":
                AddBundle("DynamicPrefabsMP", bundle);
                break;
            // The UIAtlas object is loaded straight from this bundle and handed to UIAtlasUtility,
            // so the atlas is set even if the UIAtlas name was already taken by another bundle.
            case "90142cc62f77e2548b5411a0b66f2119DynamicUI_prefab":
                AddBundle("DynamicUI", bundle);
                AddBundle("UIAtlas", bundle);
                UIAtlasUtility.SetUIAtlas((bundle.Load("UIAtlas", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>());
                break;

            case "2b6bd655a5b0e994786de99e66b37d2cRC_Prop_DropShip_prefab":
                AddBundle("DropShipPrefab", bundle);
                break;

            case "c841c15ce1aa2294e8ddcdb591baade6RC_Prop_Robot_Shop_prefab":
                AddBundle("RobotShopPrefab", bundle);
                break;


            case "d951bb862e9c72b4ab92c73ea5c00026HUD_League_Promotion_prefab":
                AddBundle("HUD_League_Promotion", bundle);
                break;
            case "890a681a288cb3741a9257e267f1f8e2CubeTypeList_prefab":
                AddBundle("CubeTypeList", bundle);
                break;
            // Not added to the bundles dictionary. Instead a CustomCubeRegistry GameObject loads
            // from the bundle itself, and DontDestroyOnLoad keeps it alive across scene loads;
            // each bundle arriving under this name creates another such object.
            case "c62e8ff184c1268d559ff722859c383b01a3dfb9newcubes":
                var registry = new GameObject("CustomCubeRegistry");
                registry.AddComponent<CustomRegistry>().Load(bundle);
                UnityEngine.Object.DontDestroyOnLoad(registry);
                break;
            // Same pattern as the UI atlas case: register the name, then pass the CubeAtlas
            // object's UIAtlas component to UIAtlasUtility as the base atlas.
            case "b55c3d634c74c844bb053a9dc2f76c64CubeDepotScreen_prefab":
                AddBundle("CubeAtlas", bundle);
                UIAtlasUtility.SetBaseAtlas((bundle.Load("CubeAtlas", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>());
                break;
            // Every Shader in the bundle is indexed by name for GetShader. If two shaders are both
            // called X, the first stays and the second only logs a warning; the bundle is then
            // registered as Shaders.
            case "allshaders":
                foreach (var obj in bundle.LoadAll(typeof(Shader)))
                {
                    if (shaders.ContainsKey(obj.name))
                        Console.LogWarning("Duplicate shader " + obj.name + " found.");
                    else
                        shaders.Add(obj.name, obj as Shader);
                }

                AddBundle("Shaders", bundle);
                break;

            case "16b067ee27008974991468ca4d8d3ae7ParaType_-_Magistral_Book_ttf":
                AddBundle("ParaType - Magistral Book", bundle);
                break;
            case "f354c98a851ae454296f4c3f7818ffd6ParaType_-_Magistral_Bold_ttf":
                AddBundle("ParaType - Magistral Bold", bundle);
                break;
            case "b6b73469e540aa9409acc81218c87ac6ParaType_-_Magistral_Extra_Bold_ttf":
                AddBundle("ParaType - Magistral Extra Bold", bundle);
                break;
            case "62428f840aa768b408933447e723e419ProtoniumCrystal_Map_tga":
                AddBundle("ProtoniumCrystal_Map", bundle);
                break;
            case "ae96d8e97690dae49a5de3783185dfefRC_Thruster_T7_fbx":
                AddBundle("RC_Thruster_T7", bundle);
                break;
            case "f03e970ecf595f9428f7b63f724d9d9aRC_Thruster_T9_fbx":
                AddBundle("RC_Thruster_T9", bundle);
                break;

            case "cd9858727933c7541a76625e827d5ba6Props_Mars_01_FT_prefab":
                AddBundle("Props_Mars_01_FT", bundle);
                break;
            // Several cases register one bundle under two names so that lookups by either name
            // resolve to it; AddBundle still ignores an alias already taken by an earlier bundle.
            case "4378cc6d7e1c0504797112810991286cRockPillar1_prefab":
                AddBundle("Rocks_Pillars", bundle);
				AddBundle("RockPillar1", bundle);
				break;
			case "0b0457a7b8ff2b648a4df5417de13da4RockPillar2_prefab":
				AddBundle("RockPillar2", bundle);
				break;
			case "683050a13e95de64eaa4aa0289916aa4RockPillar5_prefab":
                AddBundle("RockPillar5", bundle);
                break;
            case "e2a6e1368828505419db4ad6296f50d2Rock_Sandstone_8_prefab":
                AddBundle("Rocks_8", bundle);
                AddBundle("Rock_Sandstone_8", bundle);
                break;
            case "000cb996798714142a3ad3238c598349Rock_Ice_1_prefab":
                AddBundle("Rock_Ice_1", bundle);
                AddBundle("Rocks_Snow", bundle);
                break;
            case "b2f6fedd2e48cb1458edcda0fa0e0c04Ice_Chunks_prefab":
                AddBundle("Ice_Chunks", bundle);
                AddBundle("Rocks_Snow_Dull 1", bundle);
                break;
            case "b1ad56e26a4d1ce4badc990fe48da624Rock_Large_02_prefab":
                AddBundle("NeptuneRocks", bundle);
                break;
            // The whole string is the key, so this entry and the later one ending in the same
            // asset name are different bundles with different registration names.
            case "bdb00be71cb41b54badeac32b016f3e2Rock_Sandstone_10_prefab":
                AddBundle("RockFormationsMat", bundle);
                break;
            case "c16f849fb45427642951fd5cb2440766CTF_INERT_BASE_prefab":
                AddBundle("CTF_INERT_BASE", bundle);
                break;
            case "b798fddc3ea4de542958301fa15b5bd7Shield_Barricade_prefab":
                AddBundle("Shield_Barricade", bundle);
                break;
            case "016a2efe5d272444c8ab54e8dd518e8fRC_Garage_sparks_prefab":
                AddBundle("RC_Garage_sparks", bundle);
                break;
            case "4fc9bc2e89c519d46928e2c58b97c7ddBuilding_Tower_prefab":
                AddBundle("Building_Tower", bundle);
                break;
            case "0be6cfbbf8a6baf4f8ed924ab0aeb5bbTower_neutral_prefab":
                AddBundle("Tower_neutral", bundle);
                break;
            case "6ea6d6245fe20824da4b556066185280Glacier_03_prefab":
                AddBundle("Glacier_03", bundle);
                break;
            case "3d17388f6e9a9204db3116a0ae6a092cRock_Ice_Arch_prefab":
                AddBundle("Rock_Ice_Arch", bundle);
                break;
            // The two names differ only in case. The dictionary uses the default case-sensitive
            // string comparer, so each spelling needs its own entry to be found.
            case "3f3d022ea0f78bf47b3f557f54ddd780RC_Meteor_Big_prefab":
                AddBundle("RC_Meteor_Big", bundle);
                AddBundle("RC_Meteor_BIG", bundle);
                break;
            case "d80b6c709e8ccbd46bca460b5ce2aa49Rock_Sandstone_9_prefab":
                AddBundle("Rock_Sandstone_9", bundle);
                break;
            case "343262a127303f84db38bdb6d037cdfdRock_Sandstone_10_prefab":
                AddBundle("Rock_Sandstone_10", bundle);
                break;
            case "c84c0652af7544047a44ea0b7358271fIceLake_prefab":
                AddBundle("IceLake", bundle);
                break;
            case "52f565d2110ec3043afeaa2f732b3e17neptune02_tunnel_section_prefab":
                AddBundle("Neptune2_TunnelSection", bundle);
                break;
            case "07162d559a7781b4f95e5199cb87ffb1Boundary_prefab":
                AddBundle("RC_Force_field", bundle);
                break;
            case "5662fa543b525404fba4318e706d50faPumpkin_prefab":
                AddBundle("Pumpkin", bundle);
                break;
            case "0b7045cbe3301fc478d91fc9ccaa3ec9Pumpkin_ice_prefab":
                AddBundle("Pumpkin_ice", bundle);
                break;
            case "03ebbed8677bdf644bcebed74481ca72RC_Terrain_Mars_01_prefab":
                AddBundle("RC_Terrain_Mars_01", bundle);
                break;
            // Each skybox face arrives as its own bundle and is registered under its face name.
            case "1844ed01a832b9e4d9b062b133581ae1skybox_mars1CTF_left_jpg":
                AddBundle("skybox_mars1CTF_left", bundle);
                break;
            case "2931bca281fb94249967d972960adf01skybox_mars1CTF_up_jpg":
                AddBundle("skybox_mars1CTF_up", bundle);
                break;
            case "b17ec099dae99fb42ad7df8748371559skybox_mars1CTF_right_jpg":
                AddBundle("skybox_mars1CTF_right", bundle);
                break;
            case "167b1e3c5a9bbee41b7d04f6bafaaa72skybox_mars1CTF_back_jpg":
                AddBundle("skybox_mars1CTF_back", bundle);
                break;
            case "97d01c2fa5a0e4e45aaa7856514bc5ceskybox_mars1CTF_front_jpg":
                AddBundle("skybox_mars1CTF_front", bundle);
                break;
            case "301349514ceb8e740825dfb8cb30f947Sky_Neptune_S2_left_jpg":
                AddBundle("Sky_Neptune_S2_left", bundle);
                break;
            case "9c567cf19ecfa494ca4a0cfb00d5f21fSky_Neptune_S2_up_jpg":
                AddBundle("Sky_Neptune_S2_up", bundle);
                break;
            case "a4163969acb297f4bbfe9ecfa6631b49Sky_Neptune_S2_right_jpg":
                AddBundle("Sky_Neptune_S2_right", bundle);
                break;
            case "071fdab25bf2dda4cb8c7834b7def54fSky_Neptune_S2_back_jpg":
                AddBundle("Sky_Neptune_S2_back", bundle);
                break;
            case "cb77278739ed64e42ab1cb180acee4feSky_Neptune_S2_front_jpg":
                AddBundle("Sky_Neptune_S2_front", bundle);
                break;
            case "8a98a52937de1164eabd693deaea9854AudioManager_PlanetMars_prefab":
                AddBundle("AudioManager_PlanetMars", bundle);
                break;
            case "3b808b4ea65b3d741904a7623ed9a41cRespawn_wav":
                AddBundle("Respawn", bundle);
                break;
            case "ce3525df752b440f4a6167364327be71TankTracks_TracksT3_wav":
                AddBundle("TankTracks_TracksT3", bundle);
                break;
            case "1b602238955a24ad6aeb75faedb3839eTankTracks_TracksT5_wav":
                AddBundle("TankTracks_TracksT5", bundle);
                break;
            case "5c183190076e14598ae0917f77bf3f35TankTracks_TracksT7_wav":
                AddBundle("TankTracks_TracksT7", bundle);
                break;
            case "7092248e236b94938bbdf0a3dcd0d924railgun_lock_wav":
                AddBundle("railgun_lock", bundle);
                break;
            case "17bfd7f4a658e4747b58550c80a2b279railgun_load_wav":
                AddBundle("railgun_load", bundle);
                break;
            case "c99297dfc880a9248bac361f338078a8ROB_soundfx_KUBE_rail_cannon_start_charge01_wav":
                AddBundle("ROB_soundfx_KUBE_rail_cannon_start_charge01", bundle);
                break;
        }
    }

    private static void FixMaterialShadersInBundle(AssetBundle bundle)
    {
    }

    /// <summary>
    /// LoadAll is asked for GameObjects only, and ConvertAll casts each entry to GameObject; an
    /// unknown bundle name goes through GetBundle's logging path.
    /// </summary>
    internal static GameObject[] LoadAllGameObjectsFromBundle(string bundleName)
    {
        return Array.ConvertAll<Object, GameObject>(GetBundle(bundleName).LoadAll(typeof(GameObject)), o => o as GameObject);
    }

    /// <summary>
    /// Every typed loader below follows this pattern: with no bundle name, the asset name doubles
    /// as the bundle name. LoadGameObject("DataSource") loads object DataSource from bundle
    /// DataSource, while LoadGameObject("Root", "X") loads Root from bundle X. The result is null
    /// when the bundle holds no asset of that name and type.
    /// </summary>
    internal static GameObject LoadGameObject(string objectName, string bundleName = null)
    {
        if (string.IsNullOrEmpty(bundleName))
            bundleName = objectName;

        // If the bundle is missing, GetBundle logs and returns a blank bundle.
        return GetBundle(bundleName).Load(objectName, typeof(GameObject)) as GameObject;
    }

    internal static Material LoadMaterial(string materialName, string bundleName = null)
    {
        if (string.IsNullOrEmpty(bundleName))
            bundleName = materialName;

        return GetBundle(bundleName).Load(materialName, typeof(Material)) as Material;
    }

    internal static PhysicMaterial LoadPhysicMaterial(string materialName, string bundleName = null)
    {
        if (string.IsNullOrEmpty(bundleName))
            bundleName = materialName;

        return GetBundle(bundleName).Load(materialName, typeof(PhysicMaterial)) as PhysicMaterial;
    }

    internal static Texture LoadTexture(string textureName, string bundleName = null)
    {
        if (string.IsNullOrEmpty(bundleName))
            bundleName = textureName;

        return GetBundle(bundleName).Load(textureName, typeof(Texture)) as Texture;
    }

    /// <summary>
    /// The only loader wrapped in try: any exception is logged and null is returned instead of
    /// propagating.
    /// </summary>
    internal static Sprite LoadSprite(string spriteName, string bundleName = null)
    {
        try
        {
            if (string.IsNullOrEmpty(bundleName))
                bundleName = spriteName;

            return GetBundle(bundleName).Load(spriteName, typeof(Sprite)) as Sprite;
        }
        catch (Exception e)
        {
            Console.LogError(e);
        }
        return null;
    }

    internal static AudioClip LoadAudioClip(string clipName, string bundleName = null)
    {
        if (string.IsNullOrEmpty(bundleName))
            bundleName = clipName;

        return GetBundle(bundleName).Load(clipName, typeof(AudioClip)) as AudioClip;
    }

    internal static Mesh LoadMesh(string meshName, string bundleName = null)
    {
        if (string.IsNullOrEmpty(bundleName))
            bundleName = meshName;

        return GetBundle(bundleName).Load(meshName, typeof(Mesh)) as Mesh;
    }

    internal static Cubemap LoadCubemap(string cubemapName, string bundleName = null)
    {
        if (string.IsNullOrEmpty(bundleName))
            bundleName = cubemapName;

        return GetBundle(bundleName).Load(cubemapName, typeof(Cubemap)) as Cubemap;
    }

    /// <summary>
    /// Load is asked for type T and the result is as-cast to T, so a missing asset gives null.
    /// </summary>
    internal static T LoadMonoBehaviour<T>(string behaviourName, string bundleName = null) where T : MonoBehaviour
    {
        if (string.IsNullOrEmpty(bundleName))
            bundleName = behaviourName;

        return GetBundle(bundleName).Load(behaviourName, typeof(T)) as T;
    }

    /// <summary>
    /// Returns null rather than throwing for an unknown name, and knows only the shaders collected
    /// from the allshaders bundle.
    /// </summary>
    internal static Shader GetShader(string name)
    {
        if (shaders.ContainsKey(name))
            return shaders[name];

        return null;
    }

    /// <summary>
    /// First registration wins: a later call with a name already present is silently ignored and
    /// raises no event, so a second bundle claiming Shaders leaves the first in place.
    /// </summary>
    internal static void AddBundle(string name, AssetBundle bundle, BundleInfo bundleInfo = null)
    {
        if (!bundles.ContainsKey(name))
        {
            bundles.Add(name, bundle);

            try
            {
                OnBundleAdded?.Invoke(name, bundle);
            }
            catch (Exception e)
            {
                Console.LogError(e);
            }
        }
    }

    /// <summary>
    /// Lets callers check for a name before calling GetBundle, which logs an error on a miss.
    /// </summary>
    internal static bool HasBundle(string name)
    {
        return bundles.ContainsKey(name);
    }

    /// <summary>
    /// A missing name is logged with the name and returns a blank bundle instead of throwing. Use
    /// TryGetBundle where absence is expected.
    /// </summary>
    internal static AssetBundle GetBundle(string name)
    {
        // The indexer throws for a missing key and for a null key, and both land in the catch.
        try
        {
            return bundles[name];
        }
        catch (Exception e)
        {
            Console.LogError(new Exception("Failed to get bundle " + name, e));
            // A fresh blank bundle is made on each miss and never stored, so repeated lookups of
            // the same missing name log every time.
            return new AssetBundle { name = name };
        }
    }

    /// <summary>
    /// Unlike GetBundle, a missing name returns false with a null bundle and logs nothing; only an
    /// exception, which TryGetValue raises for a null key, is logged.
    /// </summary>
    internal static bool TryGetBundle(string name, out AssetBundle bundle)
    {
        try
        {
            return bundles.TryGetValue(name, out bundle);
        }
        catch (Exception e)
        {
            Console.LogError(new Exception("Failed to get bundle " + name, e));
        }

        bundle = null;
        return false;
    }
}
