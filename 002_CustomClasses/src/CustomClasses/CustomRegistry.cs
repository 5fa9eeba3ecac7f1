using UnityEngine;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace CustomClasses
{
    public class CustomRegistry : MonoBehaviour
    {
        public static CustomRegistry Instance;
        public List<GameObject> cubes = new List<GameObject>();
        public List<GameObject> audios = new List<GameObject>();

        public List<CustomArmorCube> armorCubeDefinitions = new List<CustomArmorCube>();

        public GameObject c6msmgMuzzle;

        public GameObject c6msmgMuzzle_Enemy;

        public AssetBundle theBundle { get; private set; }

        public void Load(AssetBundle bundle)
        {
            Instance = this;
            this.theBundle = bundle;
            OnBundleLoaded();
        }
        private void OnBundleLoaded()
        {
            CustomCubeList list = theBundle.Load("CUSTOM_CUBE_LIST", typeof(CustomCubeList)) as CustomCubeList;
            foreach(var cube in list.cubes)
            {
                cubes.Add(cube.gameObject);
            }

            c6msmgMuzzle = list.c6msmgMuzzle;
            c6msmgMuzzle_Enemy = list.c6msmgMuzzle_Enemy;

            foreach(var set in list.armorCubeSetDefinitions)
            {
                ProcessArmorSet(set, ref armorCubeDefinitions, list.GetMeshSet(set.meshSetId), list.armorSetColliders, list.armorSetColliderRotations);
            }

            foreach(var individual in list.armorCubeDefinitions)
            {
                armorCubeDefinitions.Add(individual);
            }
        }

        private void ProcessArmorSet(Common.CustomArmorSet set, ref List<CustomArmorCube> armorList, List<Mesh> meshes, List<Mesh> colliders, List<Vector3> colliderRotations)
        {
            for(int i = 0; i < set.Length; i++)
            {
                try
                {
                    var def = set[i];
                    if (!def.enabled) continue;

                    int id = set.baseId + def.idOffset;
                    
                    var empty = new GameObject("_GENERATED_Cube" + id);
                    DontDestroyOnLoad(empty);

                    var data = empty.AddComponent<CustomArmorCube>();
                    data.ID = id;
                    data.sorting = set.baseSorting + i;
                    data.baseCube = (int)set.ResolveBaseCube(i, set.baseCubeType);
                    data.uiAtlasName = set.uiAtlasName;
                    data.customMaterial = set.customMaterial;

                    if (def.massOverride > 0)
                        data.mass = def.massOverride;

                    if(meshes.Count > i 
                    && meshes[i] != null)
                    {
                        data.customModel = meshes[i];
                    }

                    if(colliders.Count > i
                    && colliders[i] != null)
                    {
                        data.colliderModel = colliders[i];
                        data.colliderModelRotation = colliderRotations[i];
                        data.colliderSizeMult = 0.2f;
                    }

                    switch (i)
                    {
                        case 3:
                        case 6:
                        case 9:
                            data.colliderSizeMult = 1;
                            break;
                    }

                    switch (i)
                    {
                        case 2:
                            data.cubeDisplayRotation = new Vector3(0, 90, 0);
                            break;
                        case 5:
                        case 8:
                            data.cubeDisplayRotation = new Vector3(0, 180, 0);
                            break;
                        case 6:
                        case 9:
                            data.cubeDisplayRotation = new Vector3(0, 180, 0);
                            break;
                    }

                    string shapeName = set.ResolveShapeName(i);
                    data.cubeData.name = set.cubeName.Replace("%SHAPE%", shapeName);
                    data.cubeData.spriteName = set.spriteName.Replace("%SHAPE%", shapeName.Replace(" ", ""));
                    data.cubeData.cubeData.category = CubeCategory.Chassis;
                    data.cubeData.active = true;

                    data.uiAtlasName = set.uiAtlasName;

                    set.ProcessCubeTypeData(i, ref data.cubeData, data);

                    armorList.Add(data);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
