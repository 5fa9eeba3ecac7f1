/*
 * Builds the table of every cube type the game uses and hands it to the injected catalog.
 * OnDependenciesInjected calls InitCubeLists and then passes the finished cubeTypeDic to
 * cubeCatalog. InitCubeLists starts from the serialized cubeTypes list, giving each entry a
 * numeric code parsed from its hex itemCode, a sort key and category tweaks. It then clones
 * vanilla prefabs into the custom armor cubes held by CustomRegistry, restyling their materials
 * and colliders. Finally it sorts vanilla and custom entries together and keys them by code.
 * Static flags such as _firstLoad, ArmorUpdater.FirstTimeDone and the two one-shot helper flags
 * mean that edits to shared prefabs happen only on the first run in the process; later runs only
 * rebuild the dictionary and reapply the absolute-value tweaks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

using UnityEngine;
using Svelto.IoC;
using CustomClasses;


using Object = UnityEngine.Object;
using Exception = System.Exception;


/// <summary>
/// Attached to cube payload root. Holds information about
/// all cubes in the game.
/// </summary>
public sealed class CubesTypeList : MonoBehaviour, IInitialize
{
    /// <summary>
    /// Set by the injection container before OnDependenciesInjected runs, which relies on it being
    /// present to receive the finished dictionary; the getter is private, so only this class reads
    /// it.
    /// </summary>
    [Inject(true)]
    internal CubeCatalog cubeCatalog { private get; set; }

    /// <summary>
    /// One item for each new cube model
    /// </summary>
    public List<CubeTypeData> cubeTypes;

    /// <summary>
    /// Each of the CubeTypeData(s) are handled here.
    /// </summary>
    public Dictionary<uint, CubeTypeData> cubeTypeDic { get; private set; }

    /// <summary>
    /// Counter appended to the name of each newly cloned material: the first clone gets suffix _1,
    /// the third _3. It is an instance field, so numbering restarts for each CubesTypeList, while
    /// the material cache below is static.
    /// </summary>
    private int customMatIdx;

    /// <summary>
    /// Stays true until the end of the first InitCubeLists call in the process. It gates the work
    /// that creates persistent objects or edits prefab fields with +=, so a second call neither
    /// instantiates custom cubes again nor doubles those offsets.
    /// </summary>
    private static bool _firstLoad = true;

    /// <summary>
    /// Cache of cloned materials keyed by the hash of (source material, custom material) instance
    /// IDs. Renderers sharing both inputs reuse one Material instead of each getting a copy; it
    /// outlives every instance because it is static.
    /// </summary>
    private static Dictionary<int, Material> processedMaterials = new Dictionary<int, Material>();

    /// <summary>
    /// One-shot flags for the clasp collider helper and the reticle helper; being static, they
    /// survive new instances of this component.
    /// </summary>
    private static bool antivirusAdded = false;
    private static bool towerFixed = false;

    /// <summary>
    /// Restyles a freshly spawned custom armor cube. For each renderer under the prefab, including
    /// inactive ones, it can swap the mesh and replace sharedMaterial with a clone adjusted by the
    /// cube's CustomArmorMaterial, reusing cached clones. For holo flags only the renderer named
    /// RC_Flag_Plane is touched and a different set of shader properties is written. Afterwards,
    /// flag trails receive a cached material only when an entry for their own material pair already
    /// exists; this method never builds a new material for a trail.
    /// </summary>
    public void ApplyChangesToArmorCube(CustomArmorCube armorCube, GameObject spawnedPrefab)
    {
        // A cube counts as a flag only when it has a custom material and that material says so;
        // without a custom material only the mesh swap below can happen.
        var isFlag = (armorCube.customMaterial != null && armorCube.customMaterial.isHoloFlag);

        foreach (var renderer in spawnedPrefab.GetComponentsInChildren<Renderer>(true))
        {
            // it ain't a flag D:
            if (isFlag && renderer.gameObject.name != "RC_Flag_Plane")
                continue;

            // The mesh swap needs a MeshFilter on the renderer's object, so renderers without one
            // keep their geometry.
            if (armorCube.customModel != null)
            {
                var f = renderer.GetComponent<MeshFilter>();
                if (f) f.mesh = armorCube.customModel;
            }

            var material = armorCube.customMaterial;

            if (material != null)
            {
                // The key is built from the renderer's current material before it is replaced. Two
                // renderers that start from the same material and use the same custom material
                // therefore land on the same cached clone.
                var baseMaterial = new BaseMaterial(renderer.sharedMaterial, armorCube.customMaterial);
                var mk = baseMaterial.GetHashCode();
                if (processedMaterials.ContainsKey(mk))
                {
                    renderer.sharedMaterial = processedMaterials[mk];
                }
                else
                {
                    // Copying the source keeps its shader and every property not written below,
                    // and leaves the original shared material unchanged for the vanilla cubes that
                    // still use it.
                    var newMat = new Material(renderer.sharedMaterial);
                    if (isFlag)
                    {
                        // update it
                        if (material.baseMap != null) // also known as the texture/color map
                            newMat.SetTexture("_MainTex", material.baseMap);

                        // ignores normal mat and specular color (isn't supported by flag shader)
                        newMat.SetFloat("_Power", material.flagPower);
                        // The flag path writes only _MainTex, _Power and _StartGlow; every other
                        // property keeps the value copied from the source material.
                        newMat.SetFloat("_StartGlow", material.flagStartGlow);
                    }
                    else
                    {
                        // base map is required, others are optional
                        if (material.baseMap != null)
                            newMat.SetTexture("_MainTex", material.baseMap);

                        // Each optional property is written only when its map is present or its
                        // change flag is set; otherwise the copied value from the source stays.
                        if (material.normalMap != null)
                            newMat.SetTexture("_BumpMap", material.normalMap);

                        if (material.changeSpecularColor)
                            newMat.SetColor("_SpecColor", material.specularColor);

                        if (material.changeReflectColor)
                            newMat.SetColor("_ReflectColor", material.reflectColor);

                        if (material.changeMainColor)
                            newMat.SetColor("_Color", material.mainColor);

                        if (material.changeShininess)
                            newMat.SetFloat("_Shininess", material.shininess);

                        if (material.overrideDestructionParticleColor)
                            newMat.SetColor("_ParticleColor", material.destructionParticleColor);
                    }

                    // Incremented before naming, so the first clone made by this instance ends in
                    // _1.
                    customMatIdx++;

                    // With an override name X and counter 2 the result is X_2. Otherwise a source
                    // named "Armor (Instance)" with counter 4 becomes "Armor_4".
                    if (!string.IsNullOrEmpty(material.overrideMaterialName))
                        newMat.name = FastConcatUtility.FastConcat(material.overrideMaterialName, "_", customMatIdx.ToString());
                    else
                        newMat.name = FastConcatUtility.FastConcat(newMat.name.Replace(" (Instance)", string.Empty), "_", customMatIdx.ToString());

                    // Stored before assignment, so later renderers here and the flag trails below
                    // can find it under the same key.
                    processedMaterials.Add(mk, newMat);
                    renderer.sharedMaterial = newMat;
                }
            }
        }

        // The trail lookup uses GetComponentsInChildren without includeInactive, so only trails on
        // active objects are seen; the caller has activated the prefab by this point.
        if (isFlag)
        {
            var trails = spawnedPrefab.GetComponentsInChildren<Xft.XWeaponTrail>();
            foreach (var trail in trails)
            {
                var material = armorCube.customMaterial;
                if (material != null)
                {
                    var baseMaterial = new BaseMaterial(trail.MyMaterial, armorCube.customMaterial);
                    var mk = baseMaterial.GetHashCode();
                    if (processedMaterials.ContainsKey(mk))
                    {
                        trail.MyMaterial = processedMaterials[mk];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pairs a Unity material with a custom armor material to form a cache key; callers use only
    /// its GetHashCode, and Equals also compares by hash.
    /// </summary>
    internal class BaseMaterial
    {
        private Material _mat;
        private CustomArmorMaterial _customMat;

        internal BaseMaterial(Material baseMaterial, CustomArmorMaterial customMat)
        {
            _mat = baseMaterial;
            _customMat = customMat;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is BaseMaterial))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Two keys are equal whenever their hashes match, even if they wrap different objects.
            return ((BaseMaterial)obj).GetHashCode() == GetHashCode();
        }

        public override int GetHashCode()
        {
            var hashCode = 641027985;
            // Hash combining: multiply the running value by a constant and add each instance ID,
            // first the material's and then the custom material's. The arithmetic wraps on
            // overflow unless the build enables checked arithmetic. A null material or custom
            // material throws here; during InitCubeLists that exception is caught and logged for
            // the one custom cube.
            hashCode = hashCode * -1521134295 + _mat.GetInstanceID();
            hashCode = hashCode * -1521134295 + _customMat.GetInstanceID();
            return hashCode;
        }
    }

    /// <summary>
    /// Gives the clasp prefab's second child (index 1) a box collider, once per process; a prefab
    /// with fewer than two children throws from GetChild.
    /// </summary>
    public void AddClaspAntivirus(GameObject clasp)
    {
        if (!antivirusAdded)
        {
            GameObject claspVirus = clasp.transform.GetChild(1).gameObject;
            claspVirus.transform.parent = claspVirus.transform;
            var virusCollider = claspVirus.AddComponent<BoxCollider>();
            // In local space the box spans 3.8 by 16.66 by 3.8 and is centred 3.8 units up, so it
            // runs from about -4.53 to 12.13 on the y axis.
            virusCollider.size = new Vector3(3.8f, 16.66f, 3.8f);
            virusCollider.center = Vector3.up * 3.8f;

            // Set only after the collider is added, so an exception above leaves the flag false.
            antivirusAdded = true;
        }
    }

    /// <summary>
    /// Moves the reticle object (third child, index 2, of the cube's simulationCube) and each of
    /// its direct children that has a Collider onto layer 17 with the CanNotHit tag. The prefab is
    /// activated first and is not deactivated afterwards.
    /// </summary>
    public void FixTower(GameObject prefab)
    {
        if (towerFixed) return;

        try
        {
            prefab.SetActive(true);

            var cubeInstance = prefab.GetComponent<CubeInstance>();
            // GetChild(2) throws when the simulation cube has fewer than three children; the catch
            // below logs it, and the one-shot flag stays false, so a later call tries again.
            var reticle = cubeInstance.simulationCube.transform.GetChild(2);

            reticle.gameObject.layer = 17;
            reticle.gameObject.tag = "MachineCollidersCluster.CanNotHit";

            for(int i = 0; i < reticle.childCount; i++)
            {
                var collider = reticle.GetChild(i).GetComponent<Collider>();

                if (collider != null)
                {
                    collider.gameObject.layer = 17;
                    collider.gameObject.tag = "MachineCollidersCluster.CanNotHit";
                }
            }
            // Set only after the loop completes, so a thrown exception leaves this path open for
            // the next call.
            towerFixed = true;
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// Parses itemCode as hexadecimal into itemCodeValue and builds the matching CubeTypeID; for
    /// example "1A" gives 26. Entries that already hold a non-zero value are left alone, so repeat
    /// calls are cheap. Text that is not valid hex, including a "0x" prefix, throws and aborts the
    /// calling loop.
    /// </summary>
    private void SetCubeCodeValue(CubeTypeData cubeType)
    {
        if (cubeType.itemCodeValue == 0)
        {
            var val = 0u;

            if (!uint.TryParse(cubeType.itemCode, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out val))
                throw new Exception("CubeTypeInfo - invalid cube hash");

            cubeType.itemCodeValue = val;
            cubeType.cubeData.cubeType = new CubeTypeID(val);
        }
    }

    /// <summary>
    /// Replaced with a new instance at the start of every InitCubeLists call.
    /// </summary>
    internal ArmorUpdater armorUpdater;

    /// <summary>
    /// Order matters: the dictionary must be built before the catalog is initialised from it.
    /// </summary>
    public void OnDependenciesInjected()
    {
        InitCubeLists();
        cubeCatalog.InitCubeCatalog(cubeTypeDic);
    }

    /// <summary>
    /// Builds a public bit of data to easily access all the information of
    /// the cubes.
    /// </summary>
    public void InitCubeLists()
    {

        // A fresh dictionary every call, so entries from a previous run never linger; only the
        // prefab edits persist.
        cubeTypeDic = new Dictionary<uint, CubeTypeData>();
        var cubeTypesList = new List<CubeTypeData>();

        armorUpdater = new ArmorUpdater();

        // One-based position of the entry in cubeTypes, used for the default sort key.
        int prefabCount = 0;

        foreach (CubeTypeData cubeType in cubeTypes)
        {
            prefabCount++;

            cubeTypesList.Add(cubeType);
            // The default key is 1000 times the position: the first entry gets 1000 and the fifth
            // 5000. Gaps of 1000 leave room for the small shifts further down.
            cubeType.cubeData.sorting = (prefabCount * 1000);

            // Must run before the code comparisons below, which read itemCodeValue.
            SetCubeCodeValue(cubeType);

            /*
             * Cube Category Handling
             */

            if (cubeType.itemCodeValue == 3305279060)
            {
                // if to move cubes to a different inventory's category
                if (Config.Current.QoL.ArmoredHeliumInMovementCategory)
                {
                    // With the config option on, this entry gets a fixed sort key that does not
                    // depend on its list position and is moved to the Driving inventory category.
                    cubeType.cubeData.sorting = 300021;
                    cubeType.cubeData.inventoryCategory = CubeCategory.Driving;
                }
                else
                {
                    // With the option off, the entry keeps its positional sort key and is shown
                    // under Chassis.
                    cubeType.cubeData.inventoryCategory = CubeCategory.Chassis;
                }

                // The damage category is Driving either way. A batchingData of zero is also left
                // alone by the later pass, which only rewrites the value 1.
                cubeType.cubeData.damageCategory = CubeCategory.Driving;
                cubeType.cubeData.batchingData = 0;
            }
            else if (cubeType.itemCodeValue == 3305279060)
            {
                // thrust
                if (Config.Current.QoL.ArmoredHeliumInMovementCategory)
                {
                    cubeType.cubeData.sorting = 300022;
                    cubeType.cubeData.inventoryCategory = CubeCategory.Driving;
                }
                else
                {
                    cubeType.cubeData.inventoryCategory = CubeCategory.Chassis;
                }
                
                cubeType.cubeData.damageCategory = CubeCategory.Driving;
                cubeType.cubeData.batchingData = 0;
            }
            else if (cubeType.itemCodeValue == 1914654544)
            {
                // thrust
                if (Config.Current.QoL.ArmoredHeliumInMovementCategory)
                {
                    // Same pattern as the branch above, with its own fixed key, so the entries
                    // that move keep a set order among themselves.
                    cubeType.cubeData.sorting = 300023;
                    cubeType.cubeData.inventoryCategory = CubeCategory.Driving;
                }
                else
                {
                    cubeType.cubeData.inventoryCategory = CubeCategory.Chassis;
                }

                cubeType.cubeData.damageCategory = CubeCategory.Driving;
                cubeType.cubeData.batchingData = 0;
            }
            else if (cubeType.itemCodeValue == 2001668174)
            {
                // thrust
                if (Config.Current.QoL.ArmoredHeliumInMovementCategory)
                {
                    // Same pattern again; the fixed keys 300023 and 300024 place these two next to
                    // each other whenever the option is on.
                    cubeType.cubeData.sorting = 300024;
                    cubeType.cubeData.inventoryCategory = CubeCategory.Driving;
                }
                else
                {
                    cubeType.cubeData.inventoryCategory = CubeCategory.Chassis;
                }

                cubeType.cubeData.damageCategory = CubeCategory.Driving;
                cubeType.cubeData.batchingData = 0;
            }
            else if (cubeType.itemCodeValue == 3226650954)
            {
                // wing
                if (Config.Current.QoL.ArmoredHeliumInMovementCategory)
                {
                    // Same pattern for this code, with the last key in the run, 300025.
                    cubeType.cubeData.sorting = 300025;
                    cubeType.cubeData.inventoryCategory = CubeCategory.Driving;
                }
                else
                {
                    cubeType.cubeData.inventoryCategory = CubeCategory.Chassis;
                }

                cubeType.cubeData.damageCategory = CubeCategory.Driving;
                cubeType.cubeData.batchingData = 0;
            }
            else if (cubeType.itemCodeValue == 3425997036)
            {
                // tank
                cubeType.cubeData.sorting = 300010;
            }

            /*
             * Shield layout (for better UI)
             */

            // Atmospheric Terminators
            if (cubeType.itemCodeValue == 578334861)
            {
                // Shifts the key back by 1001: at position 5 the key goes from 5000 to 3999, which
                // places this entry just before position 4 (4000).
                cubeType.cubeData.sorting -= 1001;
            }

            // Exospheric Terminators
            if (cubeType.itemCodeValue == 1730552257)
            {
                // Shifts the key forward by 2001: at position 5 the key goes from 5000 to 7001,
                // after position 7 (7000) and before position 8.
                cubeType.cubeData.sorting += 2001;
            }

            // Steering Ski
            if (cubeType.itemCodeValue == 3080624795)
            {
                // Fixed keys 89001 and 89002 keep these two entries adjacent, whatever their list
                // positions.
                cubeType.cubeData.sorting = 89001;
            }

            // Ski
            if (cubeType.itemCodeValue == 347391203)
            {
                cubeType.cubeData.sorting = 89002;
            }

            // add a new entry
            if (armorUpdater != null)
            {
                // Parsed again from the text rather than read from itemCodeValue. The value is the
                // same unless itemCodeValue was already non-zero before this call.
                var hash = uint.Parse(cubeType.itemCode, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                // Tells whether this code appears in InnerColliderPatcherHelper.vanillaInners,
                // which decides both the cache branch and the collider patch below.
                var has_adapter = Enumerable.Contains(CustomClasses.InnerColliderPatcherHelper.vanillaInners, hash);

                // Entries the updater reports as needing an update are handed to it. Otherwise
                // entries in the vanillaInners set get a prefab from the updater's
                // instantiate-or-cache call, which is deactivated straight away.
                if (armorUpdater.NeedsUpdate(hash))
                {
                    armorUpdater.Update(cubeType, hash);
                }
                else if (has_adapter)
                {
                    var bc = armorUpdater.PrefabInstantiateOrGetFromCache(cubeType, hash);
                    bc.SetActive(false);
                }

                // The inner-collider patch runs only during the first pass in the process, and it
                // edits the entry's own prefab, not the cached instance.
                if (has_adapter && !ArmorUpdater.FirstTimeDone)
                {
                    PatchInnerColliders(cubeType.prefab);
                }
            }
        }

        // Set after the loop, so every qualifying entry in the first pass is patched and none in
        // later passes.
        ArmorUpdater.FirstTimeDone = true;

        // Instantiate our custom registry
        foreach (var cube in CustomRegistry.Instance.armorCubeDefinitions)
        {
            // Each custom definition is wrapped on its own, so one that throws is logged and the
            // rest are still built.
            try
            {
                // Custom prefabs are created only on the first load. Later calls find them already
                // in CustomRegistry.cubes and skip this body.
                if (_firstLoad)
                {
                    CubeTypeData customBase = null;

                    foreach (var cubeType in cubeTypes)
                    {
                        // Codes are compared as signed ints through an unchecked cast: "FFFFFFFF"
                        // parses to 4294967295 and becomes -1, so baseCube must hold -1 to match
                        // it. A bad itemCode throws here and skips only this definition.
                        var vanillaId = unchecked((int)uint.Parse(cubeType.itemCode, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        if (vanillaId == cube.baseCube)
                        {
                            customBase = cubeType;
                            break;
                        }
                    }

                    // When no vanilla entry matches baseCube, nothing is created and the
                    // definition leaves no trace.
                    if (customBase != null)
                    {
                        // by this time armor cannot have mods as mods are instantiated later
                        var spawnedPrefab = Instantiate(customBase.prefab, Vector3.zero, Quaternion.identity) as GameObject;

                        // The clone serves as the custom cube's prefab for the rest of the
                        // process, so it must survive scene loads. It stays active only while
                        // being edited and is deactivated at the end of this block.
                        DontDestroyOnLoad(spawnedPrefab);
                        spawnedPrefab.SetActive(true);

                        var spawnedInstance = spawnedPrefab.GetComponent<CubeInstance>();

                        // Only a positive mass overrides the base cube's value; zero or a negative
                        // mass keeps it.
                        if (cube.mass > 0)
                        {
                            spawnedInstance.mass = cube.mass;
                        }

                        spawnedInstance.CubeDisplayRotation = cube.cubeDisplayRotation;
                        spawnedPrefab.name = cube.name;

                        // The CustomCube component carries ID, data, sort key and atlas name into
                        // the next loop, which reads them back from the GameObject.
                        var customCube = spawnedPrefab.AddComponent<CustomCube>();
                        customCube.ID = cube.ID;
                        customCube.cubeData = cube.cubeData;

                        // we need to copy things over to CubeTypeData so it behaves like
                        // a vanilla cube
                        customCube.cubeData.cubeData.initialMirrorRotation = customBase.cubeData.initialMirrorRotation;
                        // The mirror rotation and Z offset come from the vanilla base, so mirrored
                        // placement matches that cube.
                        customCube.cubeData.cubeData.initialMirrorZOffset = customBase.cubeData.initialMirrorZOffset;

                        // for now, one model per cube instance
                        customCube.cubeData.prefab = spawnedPrefab;

                        // Kept on the component rather than written straight into cubeData; the
                        // next loop copies it over.
                        customCube.sorting = cube.sorting;
                        customCube.uiAtlasName = cube.uiAtlasName;

                        var isFlag = (cube.customMaterial != null && cube.customMaterial.isHoloFlag);

                        // holo-flags make the whole cube not be reused, disable this condition then
                        customCube.cubeData.cubeData.isGoReused = !isFlag;
                        // Must come after isFlag is known and while the prefab is active, so the
                        // active-only trail lookup inside can see the trails.
                        ApplyChangesToArmorCube(cube, spawnedPrefab);

                        // override collider with our own
                        if(cube.colliderModel != null)
                        {
                            // Every MeshCollider under the clone gets the custom collision mesh
                            // and rotation; box or other colliders are not touched.
                            var colliders = spawnedPrefab.GetComponentsInChildren<MeshCollider>();

                            if (colliders != null && colliders.Length > 0)
                            {
                                foreach(var collider in colliders)
                                {
                                    if (collider)
                                    {
                                        collider.sharedMesh = cube.colliderModel;
                                        // The multiplier compounds with the existing scale: a
                                        // local scale of 2 with a multiplier of 0.5 ends at 1.
                                        collider.transform.localScale *= cube.colliderSizeMult;
                                        collider.transform.localEulerAngles = cube.colliderModelRotation;
                                    }
                                }
                            }
                        }

                        // Registered only after all edits succeed, so a definition that throws
                        // partway is not added.
                        CustomRegistry.Instance.cubes.Add(customCube.gameObject);

                        spawnedPrefab.SetActive(false);
                    }
                }
            }
            catch(Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        // get cubes
        foreach (var cube in CustomRegistry.Instance.cubes)
        {
            // Each registered GameObject is expected to carry the CustomCube component added when
            // it was created.
            var customCube = cube.GetComponent<CustomCube>();
            if (_firstLoad)
            {
                // The ID becomes uppercase hex text: an ID of 255 gives "FF", which
                // SetCubeCodeValue later parses back to 255.
                customCube.cubeData.itemCode = customCube.ID.ToString("X");
                customCube.cubeData.cubeData.sorting = customCube.sorting;
                // Sort key and atlas name are copied into cubeData so the sort and the catalog
                // treat the entry like a vanilla one.
                customCube.cubeData.uiAtlasName = customCube.uiAtlasName;

                // workaround to shader lag
                // allows all registered cubes to be loaded with their respective
                // shader, they slice the cost of loading shaders across a whole bunch
                // of different cubes

                foreach (var r in customCube.gameObject.GetComponentsInChildren<Renderer>(true))
                {
                    // sharedMaterials returns a new array each time, but its elements are the
                    // material objects themselves. Setting shader on an element therefore changes
                    // the material; slots whose shader name the bundle does not provide keep their
                    // current shader.
                    for(int x = 0; x < r.sharedMaterials.Length; x++)
                    {
                        var mat = r.sharedMaterials[x];
                        var shader = AssetBundleContainer.GetShader(mat.shader.name);

                        if (shader != null)
                        {
                            r.sharedMaterials[x].shader = shader;
                        }
                    }
                }
            }

            // Custom entries join the list on every call, not just the first, because the list and
            // dictionary are rebuilt each time.
            cubeTypesList.Add(customCube.cubeData);
        }

        // the only reason why the base has a 1000 increment is to define ordering,
        // it uses itemCode anyway.
        cubeTypesList = cubeTypesList.OrderBy(x => x.cubeData.sorting).ToList();

        // for each cube in the game, assign techdata to cubeTypeDic
        foreach (var cubeType in cubeTypesList)
        {
            // Entries arrive here sorted by sort key through OrderBy, which is stable, so equal
            // keys keep insertion order: vanilla entries first, then custom ones. This call parses
            // custom codes; vanilla entries already have theirs.
            SetCubeCodeValue(cubeType);

            // Only the value 1 is rewritten: Chassis entries get 0xFF and all others 0. Entries
            // set to 0 earlier, or holding any other value, are left as they are.
            if (cubeType.cubeData.batchingData == 1)
            {
                if (cubeType.cubeData.category == CubeCategory.Chassis)
                {
                    cubeType.cubeData.batchingData = 0xFF;
                }
                else
                {
                    cubeType.cubeData.batchingData = 0;
                }
            }

            // A zero inventory category counts as unset and falls back to the main category; the
            // same rule follows for the damage category.
            if (cubeType.cubeData.inventoryCategory == 0)
            {
                cubeType.cubeData.inventoryCategory = cubeType.cubeData.category;
            }

            if (cubeType.cubeData.damageCategory == 0)
            {
                cubeType.cubeData.damageCategory = cubeType.cubeData.category;
            }

            // Runs after the fallbacks, so these fixed values win over them and over the category
            // block above.
            if (cubeType.itemCodeValue == 3425997036)
            {
                cubeType.spriteName = "CubeThumb_HeliumCube";
                cubeType.name = "Active Helium Tank T10";
                
                cubeType.cubeData.inventoryCategory = CubeCategory.Driving;
                cubeType.cubeData.damageCategory = CubeCategory.Driving;
                cubeType.cubeData.batchingData = 0;
            }

            // This reticle edit runs on every call, not only the first, and leaves the prefab
            // active. A failure is logged and the entry still reaches the dictionary step.
            try
            {
                if (cubeType.itemCodeValue == 3951497291) // Trajectory Simulator
                {
                    cubeType.prefab.SetActive(true);
                    var simulationCube = cubeType.prefab.GetComponent<CubeInstance>().simulationCube;

                    var reticle = simulationCube.transform.GetChild(2);
                    reticle.gameObject.layer = 17;
                    reticle.gameObject.tag = "MachineCollidersCluster.CanNotHit";

                    for (int i = 0; i < reticle.childCount; i++)
                    {
                        var collider = reticle.GetChild(i).GetComponent<Collider>();

                        if (collider != null)
                        {
                            collider.gameObject.layer = 17;
                            collider.gameObject.tag = "MachineCollidersCluster.CanNotHit";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            
            // Only the first entry seen for each code is processed and stored. Because the list is
            // sorted, the entry with the lower sort key keeps the slot whenever a custom ID equals
            // a vanilla code.
            if (!cubeTypeDic.ContainsKey(cubeType.itemCodeValue))
            {
                // Runs on every call; the audio choice follows the current config, and muzzle
                // prefabs are replaced only when the registry provides them.
                if (cubeType.itemCodeValue == 1199458351) // c6msmg replacement
                {
                    var inst = cubeType.prefab.GetComponent<CubeInstance>();
                    if (inst)
                    {
                        var simCube = inst.simulationCube.GetComponent<InstantProjectileWeapon>();
                        
                        if (Config.Current.Audio.UseElectromaniaSoundsForCarbon6MegaSMG)
                        {
                            simCube.Effects.AudioFire = "laser_t10";
                        }

                        if (CustomRegistry.Instance.c6msmgMuzzle != null)
                        {
                            simCube.Effects.MuzzleFlashPrefab = CustomRegistry.Instance.c6msmgMuzzle;
                        }

                        if (CustomRegistry.Instance.c6msmgMuzzle_Enemy != null)
                        {
                            simCube.Effects.MuzzleFlashPrefab_E = CustomRegistry.Instance.c6msmgMuzzle_Enemy;
                        }
                    }
                }

                // The edits in this block add to prefab fields with +=, so repeating them on later
                // calls would stack the offsets; they run once per process.
                if (_firstLoad)
                {
                    if (cubeType.itemCodeValue == 606866102) // clasp
                    {
                        // The helper has its own static flag, so a prefab is given the collider
                        // only once.
                        AddClaspAntivirus(cubeType.prefab);
                    }

                    // remove trajectory simulator reticle collider
                    // workarounds/fixes for crashes with specific motor + weapon combos
                    if (cubeType.itemCodeValue == 3951497291) // Trajectory Simulator
                    {
                        FixTower(cubeType.prefab);
                    }

                    // roll bar
                    if (cubeType.itemCodeValue == 2703353899)
                    {
                        var inst = cubeType.prefab.GetComponent<CubeInstance>();
                        inst.mass = 0.35f;
                    }

                    // sturdy legs t5
                    if (cubeType.itemCodeValue == 3301162279 ||
                        cubeType.itemCodeValue == 48208435)
                    {
                        // Vector3.back is (0, 0, -1), so comOffset moves by (0, 4.5, -3.8);
                        // angular drag rises by 8 and drag by 1.
                        var inst = cubeType.prefab.GetComponent<CubeInstance>();
                        inst.comOffset += Vector3.up * 4.5f;
                        inst.comOffset += Vector3.back * 3.8f;
                        inst.angularDrag += 8;
                        inst.drag += 1;
                    }

                    // sturdy legs t6
                    if (cubeType.itemCodeValue == 345686686 ||
                        cubeType.itemCodeValue == 3104518012 ||
                        cubeType.itemCodeValue == 2840250395 ||
                        cubeType.itemCodeValue == 4184683672)
                    {
                        var inst = cubeType.prefab.GetComponent<CubeInstance>();
                        // Net shift (0, 2.6667, -1.25), angular drag +4, drag +0.02.
                        inst.comOffset += Vector3.up * 2.6667f;
                        inst.comOffset += Vector3.back * 1.25f;
                        inst.angularDrag += 4f;
                        inst.drag += 0.02f;
                    }

                    // sturdy legs t7
                    if (cubeType.itemCodeValue == 2734731074 ||
                        cubeType.itemCodeValue == 244400800 ||
                        cubeType.itemCodeValue == 1065013100 ||
                        cubeType.itemCodeValue == 1868379119)
                    {
                        var inst = cubeType.prefab.GetComponent<CubeInstance>();
                        // Net shift (0, 2.45, -1.075) and angular drag +3.75; drag is unchanged.
                        inst.comOffset += Vector3.up * 2.45f;
                        inst.comOffset += Vector3.back * 1.075f;
                        inst.angularDrag += 3.75f;
                    }

                    // sturdy legs t8
                    if (cubeType.itemCodeValue == 3372100958 ||
                        cubeType.itemCodeValue == 1701822652 ||
                        cubeType.itemCodeValue == 2632952818 ||
                        cubeType.itemCodeValue == 3435681649)
                    {
                        var inst = cubeType.prefab.GetComponent<CubeInstance>();
                        // Net shift (0, 2, -0.875) and angular drag +3.5.
                        inst.comOffset += Vector3.up * 2f;
                        inst.comOffset += Vector3.back * 0.875f;
                        inst.angularDrag += 3.5f;
                    }

                    // sturdy legs t9
                    if (cubeType.itemCodeValue == 2137276546 ||
                        cubeType.itemCodeValue == 3539316064 ||
                        cubeType.itemCodeValue == 182430853 ||
                        cubeType.itemCodeValue == 1526222854)
                    {
                        var inst = cubeType.prefab.GetComponent<CubeInstance>();
                        // The 0.2 factor scales the shift: 1.7 × 0.2 = 0.34 up and 0.875 × 0.2 =
                        // 0.175 back, giving (0, 0.34, -0.175).
                        inst.comOffset += Vector3.up * 1.7f * 0.2f;
                        inst.comOffset += Vector3.back * 0.875f * 0.2f;
                        inst.angularDrag += 3f;
                    }

                    // sturdy legs t10
                    if (cubeType.itemCodeValue == 299251682 ||
                        cubeType.itemCodeValue == 3158825472 ||
                        cubeType.itemCodeValue == 2866040116 ||
                        cubeType.itemCodeValue == 3769194911)
                    {
                        var inst = cubeType.prefab.GetComponent<CubeInstance>();
                        // 1.55 × 0.2 = 0.31 up and 0.8 × 0.2 = 0.16 back, giving (0, 0.31, -0.16),
                        // plus 2.75 angular drag.
                        inst.comOffset += Vector3.up * 1.55f * 0.2f;
                        inst.comOffset += Vector3.back * 0.8f * 0.2f;
                        inst.angularDrag += 2.75f;
                    }

                    // Spinning Hover Blade T10 Left
                    // Spinning Hover Blade T10 Right
                    if (cubeType.itemCodeValue == 431289744 ||
                        cubeType.itemCodeValue == 3075124016)
                    {
                        var inst = cubeType.prefab.GetComponent<CubeInstance>();
                        // 5 × 0.2 = 1 unit to the left, so comOffset moves by (-1, 0, 0).
                        inst.comOffset += Vector3.left * 5f * 0.2f;
                        inst.angularDrag += 1.00f;
                        inst.drag += 0.10f;
                    }

                    if (cubeType.itemCodeValue == 1097210754 ||
                        cubeType.itemCodeValue == 991790322)
                    {
                        var inst = cubeType.prefab.GetComponent<CubeInstance>();
                        // 2 × 0.5 = 1, so comOffset moves by (0, 0, 1).
                        inst.comOffset += Vector3.forward * 2f * 0.5f;
                    }

                    // Aerostatic Terminator
                    if (cubeType.itemCodeValue == 3365106304 ||
                        cubeType.itemCodeValue == 3001609712)
                    {
                        var inst = cubeType.prefab.GetComponent<CubeInstance>();
                        // Moves comOffset by (0, -2, 0).
                        inst.comOffset += Vector3.down * 2f;
                    }
                }

                // Renames here run on every call; they assign fixed strings, so repeating them has
                // no further effect.
                if (cubeType.itemCodeValue == 3080624795)
                {
                    cubeType.name = "Steering Ski T10";
                }

                if (cubeType.itemCodeValue == 347391203)
                {
                    cubeType.name = "Ski T10";
                }

                if(cubeType.itemCodeValue == 3835205776)
                {
                    cubeType.name = "Mega Hover Blade TX-1";
                }

                // thruster canard
                if (cubeType.itemCodeValue == 2234346032)
                {
                    // Lets this cube be rotated during placement.
                    cubeType.cubeData.canRotate = true;
                }

                // mirror/counterpart logic
                if (cubeType.itemCodeValue == 726724318)
                {
                    // The two codes in this pair point at each other. "x6" gives lowercase hex
                    // padded to at least six digits, and these values need more than six digits,
                    // so no padding is added.
                    cubeType.cubeData.mirrorCubeId = 1361801646.ToString("x6");
                }

                if (cubeType.itemCodeValue == 1361801646)
                {
                    cubeType.cubeData.mirrorCubeId = 726724318.ToString("x6");
                }

                // Laser Support Beam T10
                if (cubeType.itemCodeValue == 1727367589 ||
                    cubeType.itemCodeValue == 3504767074 ||
                    cubeType.itemCodeValue == 3111721879)
                {
                    // The chained replaces turn a T3, T4 or T5 tier in the name into T10, so "Beam
                    // T4" becomes "Beam T10". Mass is assigned outright, so running this on each
                    // call does not compound.
                    cubeType.name = cubeType.name.Replace("T3", "T10").Replace("T4", "T10").Replace("T5", "T10");
                    var inst = cubeType.prefab.GetComponent<CubeInstance>();
                    inst.mass = 1.50f;
                }

                // Sign Support Beam T10
                if (cubeType.itemCodeValue == 2662788350 ||
                    cubeType.itemCodeValue == 46150324 ||
                    cubeType.itemCodeValue == 3197803309)
                {
                    cubeType.name = cubeType.name.Replace("T3", "T10").Replace("T4", "T10").Replace("T5", "T10");
                    var inst = cubeType.prefab.GetComponent<CubeInstance>();
                    inst.mass = 0.75f;
                }

                // Reactive Hover Blade T10 Edge
                // Reactive Hover Blade T10 Medium
                // Reactive Hover Blade T10 Wide
                if (cubeType.itemCodeValue == 3188616903 ||
                    cubeType.itemCodeValue == 578334861 ||
                    cubeType.itemCodeValue == 3224129949)
                {
                    // One of these codes also received the -1001 sort shift earlier; the rename
                    // and fixed mass apply on top of that.
                    cubeType.name = cubeType.name.Replace("T3", "T10").Replace("T4", "T10").Replace("T5", "T10");
                    var inst = cubeType.prefab.GetComponent<CubeInstance>();
                    inst.mass = 0.495f;
                }

                // Support Beam T10
                if (cubeType.itemCodeValue == 1478755203 ||
                    cubeType.itemCodeValue == 3293765065 ||
                    cubeType.itemCodeValue == 1730552257)
                {
                    // One of these codes also received the +2001 sort shift earlier.
                    cubeType.name = cubeType.name.Replace("T3", "T10").Replace("T4", "T10").Replace("T5", "T10");
                    var inst = cubeType.prefab.GetComponent<CubeInstance>();
                    inst.mass = 1.005f;
                }

                // Armored Hover Blade
                if (cubeType.itemCodeValue == 2014070946)
                {
                    // Renamed with a fixed string; drag is assigned outright.
                    cubeType.name = "Yeet Module T10";
                    cubeType.prefab.GetComponent<CubeInstance>().drag = 0.02f;
                    cubeType.prefab.GetComponent<CubeInstance>().angularDrag += 0.01f;
                }

                // Hover Blade T10 Low
                if (cubeType.itemCodeValue == 2787065227)
                {
                    // Hover height and both mass values are assigned outright on the simulation
                    // cube's CubeHoverBlade, so repeat calls leave the same numbers.
                    cubeType.name = "Hover Blade T10 Low";
                    var cube = cubeType.prefab.GetComponent<CubeInstance>();
                    var hoverBehaviour = cube.simulationCube.GetComponent<CubeHoverBlade>();

                    // low
                    hoverBehaviour.maxHoverHeight = 5.17f;
                    hoverBehaviour.massHeavy = 106.49f;
                    hoverBehaviour.massLight = 30.07f;
                }

                if (_firstLoad)
                {
                    if (cubeType.itemCodeValue == 606866102) // bugged clasp
                    {
                        AddClaspAntivirus(cubeType.prefab);
                    }

                    if (cubeType.itemCodeValue == 3951497291) // Trajectory Simulator
                    {
                        FixTower(cubeType.prefab);
                    }

                    if (cubeType.itemCodeValue == 726724318)
                    {
                        cubeType.cubeData.mirrorCubeId = 1361801646.ToString("x6");
                    }

                    if (cubeType.itemCodeValue == 1361801646)
                    {
                        cubeType.cubeData.mirrorCubeId = 726724318.ToString("x6");
                    }

                    if (cubeType.itemCodeValue == 3950293873) // Enhanced Protonium Crystal
                    {
                        // Walks down the first child three times from the prefab root and adds
                        // ProtoniumCrystalPatch there. The surrounding _firstLoad check keeps the
                        // component from being added twice.
                        var p = cubeType.prefab.transform.GetChild(0).GetChild(0).GetChild(0);
                        p.gameObject.AddComponent<ProtoniumCrystalPatch>();
                    }
                }

                CubeTypeData existingCubeType;
                if (cubeTypeDic.TryGetValue(cubeType.itemCodeValue, out existingCubeType))
                {
                    cubeTypeDic[cubeType.itemCodeValue] = cubeType;
                }
                else
                {
                    cubeTypeDic.Add(cubeType.itemCodeValue, cubeType);
                }
            }
        }

        // go through custom cubes again to do an extra step: copy VFX from a cube
        // (because we need everything fully parsed from cubeTypes to be loaded)
        if (_firstLoad)
        {
            // Needs the full dictionary, so it runs after all entries are stored. The effects
            // source may be any code, vanilla or custom.
            foreach (var cube in CustomRegistry.Instance.cubes)
            {
                var cc = cube.GetComponent<CustomCube>();

                try
                {
                    // Zero or a negative value means no copy. A code missing from the dictionary
                    // makes the indexer throw, which the catch below logs for this cube alone.
                    if (cc.weaponCopyEffectsFrom > 0)
                    {
                        var _baseCube = cubeTypeDic[(uint)cc.weaponCopyEffectsFrom];

                        var _fromCubePref = _baseCube.prefab;

                        if (_fromCubePref == null)
                        {
                            continue; // not found? continue it
                        }

                        // Reads the custom cube's own prefab, the clone created on first load.
                        var _toCubePref = cc.cubeData.prefab;

                        var _fromCube = _fromCubePref.GetComponent<CubeInstance>();
                        var _toCube = _toCubePref.GetComponent<CubeInstance>();

                        // reference fields are "Effects", func is "Play"

                        // 1 = InstantProjectileWeapon
                        // 2 = PlasmaCannon
                        // 3 = Railgun

                        switch (cc.weaponCopyEffectsType)
                        {
                            case 1: // InstantProjectileWeapon
                                var _fromIpw = _fromCube.simulationCube.GetComponent<InstantProjectileWeapon>();
                                var _toIpw = _toCube.simulationCube.GetComponent<InstantProjectileWeapon>();

                                if (_fromIpw != null && _toIpw != null)
                                {
                                    // ApplyIfNull fills only empty slots, so effects the custom
                                    // cube already defines are kept and only its gaps come from
                                    // the source weapon.
                                    ApplyIfNull(ref _toIpw.Effects.MuzzleFlashPrefab, _fromIpw.Effects.MuzzleFlashPrefab);
                                    ApplyIfNull(ref _toIpw.Effects.MuzzleFlashPrefab_E, _fromIpw.Effects.MuzzleFlashPrefab_E);

                                    ApplyIfNull(ref _toIpw.hitEffects.fusionShieldHitPrefab, _fromIpw.hitEffects.fusionShieldHitPrefab);
                                    ApplyIfNull(ref _toIpw.hitEffects.fusionShieldHitPrefab_E, _fromIpw.hitEffects.fusionShieldHitPrefab_E);
                                    ApplyIfNull(ref _toIpw.hitEffects.impactPrefab, _fromIpw.hitEffects.impactPrefab);
                                    ApplyIfNull(ref _toIpw.hitEffects.projectilePrefab, _fromIpw.hitEffects.projectilePrefab);
                                    ApplyIfNull(ref _toIpw.hitEffects.projectilePrefab_E, _fromIpw.hitEffects.projectilePrefab_E);
                                    ApplyIfNull(ref _toIpw.hitEffects.protoniumHitPrefab, _fromIpw.hitEffects.protoniumHitPrefab);
                                    ApplyIfNull(ref _toIpw.hitEffects.protoniumHitPrefab_E, _fromIpw.hitEffects.protoniumHitPrefab_E);
                                    ApplyIfNull(ref _toIpw.hitEffects.successfulImpactPrefab, _fromIpw.hitEffects.successfulImpactPrefab);
                                    ApplyIfNull(ref _toIpw.hitEffects.successfulImpactPrefab_E, _fromIpw.hitEffects.successfulImpactPrefab_E);

                                    ApplyIfNull(ref _toIpw._SuccessfulImpactShieldsPrefab, _fromIpw._SuccessfulImpactShieldsPrefab);
                                    ApplyIfNull(ref _toIpw._SuccessfulImpactShieldsPrefab_E, _fromIpw._SuccessfulImpactShieldsPrefab_E);

                                    ApplyIfNull(ref _toIpw.ImpactSelfPrefab, _fromIpw.ImpactSelfPrefab);
                                }
                                else
                                {
                                    // Reached when either cube lacks the component for the chosen
                                    // weapon type; nothing is copied for that cube.
                                    Debug.LogError($"Failed to copy effects to cube ID {cc.ID} !\nfromCube exists: {_fromIpw != null}\ntoCube exists: {_toIpw != null}");
                                }

                                break;
                            case 2: // Plasma Cannon

                                var _fromPc = _fromCube.simulationCube.GetComponent<PlasmaCannon>();
                                var _toPc = _toCube.simulationCube.GetComponent<PlasmaCannon>();

                                if (_fromPc != null && _toPc != null)
                                {
                                    ApplyIfNull(ref _toPc.Effects.MuzzleFlashPrefab, _fromPc.Effects.MuzzleFlashPrefab);
                                    ApplyIfNull(ref _toPc.Effects.MuzzleFlashPrefab_E, _fromPc.Effects.MuzzleFlashPrefab_E);

                                    ApplyIfNull(ref _toPc.hitEffects.fusionShieldHitPrefab, _fromPc.hitEffects.fusionShieldHitPrefab);
                                    ApplyIfNull(ref _toPc.hitEffects.fusionShieldHitPrefab_E, _fromPc.hitEffects.fusionShieldHitPrefab_E);
                                    ApplyIfNull(ref _toPc.hitEffects.impactPrefab, _fromPc.hitEffects.impactPrefab);
                                    ApplyIfNull(ref _toPc.hitEffects.projectilePrefab, _fromPc.hitEffects.projectilePrefab);
                                    ApplyIfNull(ref _toPc.hitEffects.projectilePrefab_E, _fromPc.hitEffects.projectilePrefab_E);
                                    ApplyIfNull(ref _toPc.hitEffects.protoniumHitPrefab, _fromPc.hitEffects.protoniumHitPrefab);
                                    ApplyIfNull(ref _toPc.hitEffects.protoniumHitPrefab_E, _fromPc.hitEffects.protoniumHitPrefab_E);
                                    ApplyIfNull(ref _toPc.hitEffects.successfulImpactPrefab, _fromPc.hitEffects.successfulImpactPrefab);
                                    ApplyIfNull(ref _toPc.hitEffects.successfulImpactPrefab_E, _fromPc.hitEffects.successfulImpactPrefab_E);

                                    ApplyIfNull(ref _toPc.SecondaryImpactPrefab, _fromPc.SecondaryImpactPrefab);
                                    ApplyIfNull(ref _toPc.SecondaryImpactPrefab_E, _fromPc.SecondaryImpactPrefab_E);

                                    ApplyIfNull(ref _toPc.SecondaryImpactElectroplatePrefab, _fromPc.SecondaryImpactElectroplatePrefab);
                                    ApplyIfNull(ref _toPc.SecondaryImpactElectroplatePrefab_E, _fromPc.SecondaryImpactElectroplatePrefab_E);

                                    // Plasma cannons add secondary-impact and electroplate prefabs
                                    // to the shared set above.
                                    ApplyIfNull(ref _toPc.HitSelfPrefab, _fromPc.HitSelfPrefab);
                                }
                                else
                                {
                                    Debug.LogError($"Failed to copy effects to cube ID {cc.ID} !\nfromCube exists: {_fromPc != null}\ntoCube exists: {_toPc != null}");
                                }

                                break;
                            case 3: // Railgun

                                var _fromRg = _fromCube.simulationCube.GetComponent<RailGun>();
                                var _toRg = _toCube.simulationCube.GetComponent<RailGun>();

                                if (_fromRg != null && _toRg != null)
                                {
                                    ApplyIfNull(ref _toRg.Effects.MuzzleFlashPrefab, _fromRg.Effects.MuzzleFlashPrefab);
                                    ApplyIfNull(ref _toRg.Effects.MuzzleFlashPrefab_E, _fromRg.Effects.MuzzleFlashPrefab_E);

                                    ApplyIfNull(ref _toRg.hitEffects.fusionShieldHitPrefab, _fromRg.hitEffects.fusionShieldHitPrefab);
                                    ApplyIfNull(ref _toRg.hitEffects.fusionShieldHitPrefab_E, _fromRg.hitEffects.fusionShieldHitPrefab_E);
                                    ApplyIfNull(ref _toRg.hitEffects.impactPrefab, _fromRg.hitEffects.impactPrefab);
                                    ApplyIfNull(ref _toRg.hitEffects.projectilePrefab, _fromRg.hitEffects.projectilePrefab);
                                    ApplyIfNull(ref _toRg.hitEffects.projectilePrefab_E, _fromRg.hitEffects.projectilePrefab_E);
                                    ApplyIfNull(ref _toRg.hitEffects.protoniumHitPrefab, _fromRg.hitEffects.protoniumHitPrefab);
                                    ApplyIfNull(ref _toRg.hitEffects.protoniumHitPrefab_E, _fromRg.hitEffects.protoniumHitPrefab_E);
                                    ApplyIfNull(ref _toRg.hitEffects.successfulImpactPrefab, _fromRg.hitEffects.successfulImpactPrefab);
                                    ApplyIfNull(ref _toRg.hitEffects.successfulImpactPrefab_E, _fromRg.hitEffects.successfulImpactPrefab_E);

                                    ApplyIfNull(ref _toRg.SuccessfulImpactElectroplatePrefab, _fromRg.SuccessfulImpactElectroplatePrefab);
                                    ApplyIfNull(ref _toRg.SuccessfulImpactElectroplatePrefab_E, _fromRg.SuccessfulImpactElectroplatePrefab_E);

                                    ApplyIfNull(ref _toRg.ImpactSelfPrefab, _fromRg.ImpactSelfPrefab);
                                    // Railguns also carry charging and charged prefabs, copied on
                                    // the same fill-if-empty rule.
                                    ApplyIfNull(ref _toRg.chargingPrefab, _fromRg.chargingPrefab);
                                    ApplyIfNull(ref _toRg.chargedPrefab, _fromRg.chargedPrefab);
                                }
                                else
                                {
                                    Debug.LogError($"Failed to copy effects to cube ID {cc.ID} !\nfromCube exists: {_fromRg != null}\ntoCube exists: {_toRg != null}");
                                }

                                break;
                            // Any other weaponCopyEffectsType value copies nothing.
                            default: 
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Unity's bool conversion is false for a missing or destroyed component, so
                    // the ID is logged only when it can be read.
                    if (cc)
                        Debug.LogError($"Failed to copy effects to cube ID {cc.ID} !");

                    Debug.LogException(ex);
                }
            }
        }

        // Cleared only after the method finishes, so later calls skip every gated step above.
        _firstLoad = false;
    }

    /// <summary>
    /// Replaces the box collider on an armor prefab's build-collision child with a convex
    /// MeshCollider using ArmorV2's inner mesh. It searches the active hierarchy, root included,
    /// for the first object named Build or Cube_WindshieldTetra_Build, takes its Collision or
    /// BuildCollision child and stops after that first match. The prefab is activated for the edit
    /// and deactivated at the end, whether or not a match was found.
    /// </summary>
    private void PatchInnerColliders(GameObject spawnedPrefab)
    {
        spawnedPrefab.SetActive(true);

        var armorV2 = AssetBundleContainer.GetBundle("ArmorV2").Load("ArmorV2_Registry", typeof(ArmorV2)) as ArmorV2;
        var transforms = spawnedPrefab.GetComponentsInChildren<Transform>();

        foreach (var transform in transforms)
        {
            if (transform.gameObject.name == "Build" || transform.gameObject.name == "Cube_WindshieldTetra_Build")
            {
                // these are spelled differently (but will be ArmorV3 at some point)
                var coll0 = transform.FindChild("Collision");
                if (coll0 == null)
                    coll0 = transform.FindChild("BuildCollision");

                if (coll0 != null)
                {
                    // DestroyImmediate removes the box now rather than at the end of the frame, so
                    // it is gone before the mesh collider is added.
                    UnityEngine.Object.DestroyImmediate(coll0.GetComponent<BoxCollider>());
                    var mc = coll0.gameObject.AddComponent<MeshCollider>();
                    mc.sharedMesh = armorV2.innerMesh;
                    mc.convex = true;

                    // this really needs attention, we definitely want to handle it like this, but
                    // we need a proper system for this..
                    if (coll0.gameObject.name == "BuildCollision")
                    {
                        // The whole BuildCollision object shrinks: a scale of (1, 1, 1) becomes
                        // (0.2, 0.2, 0.2). The change persists on the prefab, which is safe only
                        // because the caller runs this once per process.
                        mc.transform.localScale *= 0.2f;
                    }
                }
                else
                {
                    Utility.Console.LogError("[PatchInnerColliders] no collision child on " + spawnedPrefab.name);
                }

                break;
            }
        }

        spawnedPrefab.SetActive(false);
    }

    /// <summary>
    /// Fills a slot only when it is empty. Unity's overloaded == also treats a destroyed object as
    /// null, so such a slot is overwritten too.
    /// </summary>
    private void ApplyIfNull(ref GameObject target, GameObject source)
    {
        if (target == null)
        {
            target = source;
        }
    }
}
